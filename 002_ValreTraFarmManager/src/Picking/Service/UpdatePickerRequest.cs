/*
 * Carries an edited picker record to be saved and sent up; a null Picker makes the handler return
 * without saving.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickerRequest : Infrastructure.ServiceLayer.Request
    {
        public PickerData Picker { get; set; }

        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
