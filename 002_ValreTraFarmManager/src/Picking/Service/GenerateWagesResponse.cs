/*
 * Result of wage generation: one Wage per picker, plus the requested range formatted with
 * ToShortDateString.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GenerateWagesResponse : Response
    {
        public string  FromDate { get; set; }
        public string ToDate { get; set; }

        public List<Wage> Wages { get; set; }
    }
}
