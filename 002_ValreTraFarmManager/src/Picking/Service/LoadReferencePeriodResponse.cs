/*
 * Holds the pay-period picker rows loaded for one reference period.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodResponse : Response
    {
        public List<PayPeriodPicker> Details { get; set; }
    }
}
