/*
 * Returns one aggregated row per picker for the requested reference period, ordered by sticker.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodOverviewResponse : Response
    {
        public List<ReferencePeriodPickerOverview> Details { get; set; }
    }
}
