using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    /// <summary>
    /// Request that names a source stock and an optional target stock.
    /// </summary>
    public class GetStockRequest : Request
    {
        /// <summary>
        /// Gets the current stock at the location
        /// </summary>
        public bool CurrentStock { get; set; }
        public Guid? ToStockGuid { get; set; }
        public Guid FromStockGuid { get; set; }
    }
}
