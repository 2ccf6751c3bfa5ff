/*
 * Empty response returned after a picker has been updated.
 */
namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickerResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
    }
}
