/*
 * ActiveOnly is checked first and wins over DeactivatedOnly, and a null DeactivatedOnly counts as
 * false.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickersRequest : Request
    {
   
        public bool ActiveOnly { get; set; }
        public bool? DeactivatedOnly { get; set; }
    }
}
