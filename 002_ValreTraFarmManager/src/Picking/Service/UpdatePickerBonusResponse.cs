/*
 * Empty response returned after picker bonus flags have been saved.
 */
namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickerBonusResponse : Infrastructure.ServiceLayer.Response
    {
    }
}
