/*
 * Identifies a reference period by its number for loading. The number is set once, through the
 * constructor.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodRequest : Request
    {
        public int Period { get; private set; }

        public LoadReferencePeriodRequest(int period)
        {
            this.Period = period;
        }
    }
}
