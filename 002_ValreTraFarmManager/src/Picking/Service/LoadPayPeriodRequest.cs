/*
 * Request to load the pay records of one pay period; the period is required.
 */
using System;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{

    public class LoadPayPeriodRequest : Request
    {
        public PayPeriodData PayPeriod { get; private set; }

        public LoadPayPeriodRequest(PayPeriodData payPeriod)
        {
            // A null period is rejected here, so handlers can read PayPeriod.Guid and its dates
            // without checks.
            if (payPeriod == null)
            {
                throw new ArgumentNullException("payPeriod");
            }
            PayPeriod = payPeriod;
        }
    }
}
