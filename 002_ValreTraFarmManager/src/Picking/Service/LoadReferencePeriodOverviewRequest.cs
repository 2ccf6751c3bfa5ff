/*
 * Carries the parameters for a reference-period overview. These are the period number to aggregate
 * and whether each picker's individual pay records are loaded as well. Both are fixed at
 * construction.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodOverviewRequest : Request
    {
        public int Period { get; private set; }
        public bool LoadDetails { get; private set; }

        public LoadReferencePeriodOverviewRequest(int period, bool loadDetails)
        {
            this.Period = period;
            this.LoadDetails = loadDetails;
        }
    }
}
