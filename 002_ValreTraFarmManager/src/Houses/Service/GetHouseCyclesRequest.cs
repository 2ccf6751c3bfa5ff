/*
 * Request carrying the house Guid whose non-deleted cycles are listed.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHouseCyclesRequest : Request
    {
        public Guid House { get; set; }
    }
}
