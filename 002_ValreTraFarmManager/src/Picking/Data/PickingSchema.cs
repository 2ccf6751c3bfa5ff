/*
 * Lists the class maps that make up the picking module's database schema, one map per picking
 * table, for the DbSchema base to work with.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    internal class PickingSchema : DbSchema
    {
        /// <summary>
        /// As an iterator, this builds new map instances on each enumeration. A new picking table
        /// needs its map yielded here.
        /// </summary>
        protected override IEnumerable<IClassMap> InternalGetClassMaps()
        {
            yield return new PickerDataMap();
            yield return new ProductDataMap();
            yield return new ProductAuditDataMap();
            yield return new PickedQuantityDataMap();
            yield return new PickingBonusDataMap();
            yield return new PickingHouseTotalDataMap();
            yield return new PickingTotalDataMap();
            yield return new PayPeriodDataMap();
            yield return new PayRecordDataMap();
            yield return new PayRecordDetailDataMap();
            yield return new PickingAreaDataMap();
            yield return new PickingTotalDetailDataMap();
            yield return new ProductTypeMap();
        }     
    }
}
