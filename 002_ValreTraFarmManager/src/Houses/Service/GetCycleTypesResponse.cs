/*
 * Response carrying a plain list of strings, Types, back to whoever sent the matching request.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCycleTypesResponse : Response
    {
        public List<string> Types { get; set; }
    }
}
