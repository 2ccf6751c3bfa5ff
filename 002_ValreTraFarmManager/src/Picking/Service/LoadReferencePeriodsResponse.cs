/*
 * Lists reference periods with their pay-period count and date span, newest first.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodsResponse : Response
    {
        public List<ReferencePeriod> ReferencePeriods { get; set; }
    }
}
