/*
 * Request for the house list; ActiveOnly drops houses whose Active flag is "N".
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHousesRequest : Request
    {
        public bool ActiveOnly { get; set; }
    }
}
