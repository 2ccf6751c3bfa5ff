/*
 * Request parameters set through object initializers: a date, two ProductViewOption values and the
 * two load flags LoadValue and LoadCollectorTotal.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedQuantitiesRequest : Request
    {
        public DateTime Date { get; set; }
        public ProductViewOption Option { get; set; }
        public ProductViewOption ViewOption { get; set; }
        public bool LoadValue { get; set; }
        public bool LoadCollectorTotal { get; set; }
    }
}
