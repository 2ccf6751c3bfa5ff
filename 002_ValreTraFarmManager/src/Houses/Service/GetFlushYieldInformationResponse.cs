/*
 * Response wrapping the single FlushYieldInformation built by the flush yield handler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Entities;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetFlushYieldInformationResponse : Response
    {
        public FlushYieldInformation FlushYieldInformation { get; set; }
    }
}
