/*
 * Carries the pay periods from LoadPayPeriodsRequestHandler in the query's newest-first order.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadPayPeriodsResponse : Response
    {
        public List<PayPeriodData> PayPeriods { get; private set; }

        public LoadPayPeriodsResponse(List<PayPeriodData> payPeriods)
        {
            PayPeriods = payPeriods;
        }
    }
}
