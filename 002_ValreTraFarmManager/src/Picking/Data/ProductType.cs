/*
 * Holds a farm-scoped product type code and description, with a Type value of type
 * ProductTypeType, and maps them to the ProductType table.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    public class ProductType
    {

        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public ProductTypeType Type { get; set; }
    }

    /// <summary>
    /// Each property maps to a PTT-prefixed column, with Guid as the primary key.
    /// </summary>
    public class ProductTypeMap : ClassMap<ProductType>
    {
        public ProductTypeMap()
        {
            Table("ProductType");

            PrimaryKey(t => t.Guid, "PTT_GUID");
            Map(t => t.FarmGuid, "PTT_FRM_GUID");
            Map(t => t.Code, "PTT_CODE");
            Map(t => t.Description, "PTT_DESCRIPTION");
            Map(t => t.Type, "PTT_TYPE");
        }
    }
}
