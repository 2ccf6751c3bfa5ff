using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Packaging.Data
{
    /// <summary>
    /// A type of packaging the farm uses, bought in or hired, stored in the Packaging table; its
    /// product links and stock are attached when loaded.
    /// </summary>
    public class PackagingData
    {
        public PackagingData()
        {
            ProductLinks = new List<PackagingProductLinkData>();
            Stock = new List<PackagingStockData>();
        }

        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        public string Description { get; set; }

        public decimal Cost { get; set; }

        /// <summary>
        /// Kept as text: "Y" for hired packaging, "N" otherwise.
        /// </summary>
        public string IsHired { get; set; }

        public string SystemCode { get; set; }

        [Ignore]
        public List<PackagingProductLinkData> ProductLinks { get; private set; }

        [Ignore]
        public List<PackagingStockData> Stock { get; private set; }
    }

    public class PackagingDataMap : ClassMap<PackagingData>
    {
        public PackagingDataMap()
        {
            Table("Packaging");

            PrimaryKey(p => p.Guid, "PAK_GUID");
            Map(p => p.FarmGuid, "PAK_FRM_GUID");
            Map(p => p.Description, "PAK_DESCRIPTION");
            Map(p => p.Cost, "PAK_COST");
            Map(p => p.IsHired, "PAK_IS_HIRED");
            Map(p => p.SystemCode, "PAK_SYSTEM_CODE");
        }
    }
}
