/*
 * Lists this area's column maps for the schema base class.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Houses.Data
{
    class HousesSchema : ValreTra.FarmManager.Infrastructure.Data.DbSchema
    {
        /// <summary>
        /// This is an iterator, so each enumeration creates eight fresh map instances in this
        /// order, including SupplierDataMap for SupplierData.
        /// </summary>
        protected override IEnumerable<ValreTra.FarmManager.Infrastructure.Data.IClassMap> InternalGetClassMaps()
        {
            yield return new HouseDataMap();
            yield return new HouseCycleDataMap();
            yield return new HouseTotalDataMap();
            yield return new HouseTotalDetailDataMap();
            yield return new SupplierDataMap();
            yield return new HouseCycleFlushAreaDataMap();
            yield return new HouseCycleFlushDataMap();
            yield return new HouseEstimateMap();
        }
    }
}
