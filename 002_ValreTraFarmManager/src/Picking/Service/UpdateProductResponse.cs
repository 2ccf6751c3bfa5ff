/*
 * Empty response returned after a product has been updated.
 */
namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdateProductResponse : Infrastructure.ServiceLayer.Response
    {
    }
}
