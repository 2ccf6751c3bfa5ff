/*
 * Describes a supplier of a farm by name and SupplierType; HousesSchema registers SupplierDataMap
 * for it.
 */
using System;
using System.Linq.Expressions;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Houses.Data
{
    public class SupplierData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }

        public string Name { get; set; }

        public SupplierType Type { get; set; }

    }
}
