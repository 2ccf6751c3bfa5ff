/*
 * Wraps the pay period to roll back. A null period is rejected at construction, so the handler
 * reads Period without a null check.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class RollbackPayPeriodRequest : Request
    {
        private readonly PayPeriodData period;

        public RollbackPayPeriodRequest(PayPeriodData period)
        {
            if(period == null)
            {
                throw new ArgumentNullException("period");
            }
            this.period = period;
        }

        public PayPeriodData Period
        {
            get { return this.period; }
        }


    }
}
