/*
 * Saves an edited picker to the local database and queues an update change with all of its columns
 * for the Picker table. The cached Picker entry is cleared first, so it is dropped even when the
 * request has no picker and nothing is saved.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickerRequestHandler : DatabaseRequestHandler<UpdatePickerRequest, UpdatePickerResponse>
    {
        private readonly IChangeTracker changeTracker;
        private readonly ICache cache;

        public UpdatePickerRequestHandler(IDatabase database, IChangeTracker changeTracker, ICache cache) : base(database)
        {
            this.ReadOnly = false;
            this.changeTracker = changeTracker;
            this.cache = cache;
        }

        public override UpdatePickerResponse Handle(UpdatePickerRequest request)
        {
            cache.Remove("Picker");
            PickerData picker = request.Picker;

            if (picker == null)
            {
                return new UpdatePickerResponse();
            }

            // The row is written before the change is tracked. The change then copies the saved
            // values, with each property mapped to its column name, such as Forename to PKR_NAME.
            Database.Update(picker);

            var change = new Change();
            change.ChangeType = ChangeType.Update;
            change.Priority = ChangePriority.Normal;
            change.TableName = "Picker";
            change.Changes["PKR_GUID"] = picker.Guid;
            change.Changes["PKR_ID"] = picker.Id;
            change.Changes["PKR_STICKER"] = picker.Sticker;
            change.Changes["PKR_NAME"] = picker.Forename;
            change.Changes["PKR_SURNAME"] = picker.Surname;
            change.Changes["PKR_WKT_GUID"] = picker.WorkTypeGuid;
            // Only the date part of StartDate is sent, so a start at 09:00 on some day is sent as
            // midnight of that day.
            change.Changes["PKR_START_DATE"] = picker.StartDate.Date;
            change.Changes["PKR_TEAM"] = picker.Team;
            change.Changes["PKR_EMAIL"] = picker.Email;
            change.Changes["PKR_REFERENCE"] = picker.Reference;
            change.Changes["PKR_PPS_NUMBER"] = picker.PPSNumber;
            change.Changes["PKR_MACHINE_ENABLED"] = picker.MachineEnabled;
            change.Changes["PKR_EMAIL_PAYSLIP"] = picker.EmailPayslip;
            change.Changes["PKR_EMAIL_PIN"] = picker.EmailPin;
            change.Changes["PKR_LANGUAGE"] = picker.Language;
            change.Changes["PKR_NATIONALITY"] = picker.Nationality;
            changeTracker.Track(change);

            return new UpdatePickerResponse();
        }
    }
}
