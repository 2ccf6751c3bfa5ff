/*
 * Request with no parameters, so it carries no filtering data.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetWorkTypesRequest : Request
    {
        public GetWorkTypesRequest()
        {
        }
    }
}
