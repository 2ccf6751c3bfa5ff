/*
 * Response carrying the supplier rows exactly as the handler's query returned them, sorted by
 * name.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetSuppliersResponse : Response
    {
        public List<SupplierData> Suppliers { get; set; }
    }
}
