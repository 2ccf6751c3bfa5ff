/*
 * Carries the picked-quantities report as JSON text in its Data property.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedQuantitiesResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
        public string Data { get; set; }
    }
}
