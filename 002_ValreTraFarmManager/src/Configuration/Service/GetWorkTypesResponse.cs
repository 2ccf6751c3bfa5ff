/*
 * Response carrying the work type list, with non-picking links already attached, from
 * GetWorkTypesRequestHandler.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetWorkTypesResponse : Response
    {
        public List<WorkTypeData> WorkTypes { get; set; }
    }
}
