/*
 * Maps SupplierData onto the Supplier table, with Guid as the primary key and columns for farm
 * Guid, name and supplier type.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Houses.Data
{
    public class SupplierDataMap : ClassMap<SupplierData>
    {
        public SupplierDataMap()
        {
            Table("Supplier");
            PrimaryKey(h => h.Guid, "SUP_GUID");
            Map(h => h.FarmGuid, "SUP_FRM_GUID");
            Map(h => h.Name, "SUP_NAME");
            Map(h => h.Type, "SUP_TYPE");
        }
    }
}
