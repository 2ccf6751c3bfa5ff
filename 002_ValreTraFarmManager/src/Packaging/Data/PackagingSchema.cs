using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Packaging.Data
{
    /// <summary>
    /// Lists every class map of the packaging module: packaging types, their product links, stock
    /// and hire records.
    /// </summary>
    class PackagingSchema : DbSchema
    {
        protected override IEnumerable<IClassMap> InternalGetClassMaps()
        {
            yield return new PackagingDataMap();
            yield return new PackagingProductLinkDataMap();
            yield return new PackagingStockDataMap();
            yield return new PackagingHireDataMap();
        }
    }
}
