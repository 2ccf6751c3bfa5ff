using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Packaging.Data
{
    /// <summary>
    /// Links a packaging type to a product it is used for, with the factor of packaging per unit,
    /// stored in the PackagingProductLink table.
    /// </summary>
    public class PackagingProductLinkData
    {
        public Guid Guid { get; set; }

        public Guid PackagingGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public decimal Factor { get; set; }

        [Ignore]
        public PackagingData Packaging { get; set; }

        [Ignore]
        public ProductData Product { get; set; }
    }

    public class PackagingProductLinkDataMap : ClassMap<PackagingProductLinkData>
    {
        public PackagingProductLinkDataMap()
        {
            Table("PackagingProductLink");

            PrimaryKey(l => l.Guid, "PDL_GUID");
            Map(l => l.PackagingGuid, "PDL_PAK_GUID");
            Map(l => l.ProductGuid, "PDL_PRD_GUID");
            Map(l => l.Factor, "PDL_FACTOR");
        }
    }
}
