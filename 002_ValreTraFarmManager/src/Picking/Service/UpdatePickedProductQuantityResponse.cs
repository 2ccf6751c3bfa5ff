/*
 * Empty response returned after a picked quantity has been saved.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickedProductQuantityResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
    }
}
