/*
 * Holds one contact's pricing of a product and maps it to the ContactProduct table. The class map
 * gives each stored property its column. The properties marked [Ignore] get no column, so they
 * carry the product's name, weight, order and data beside the stored row.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// A product as a contact buys or sells it: the contact's code and grade prices, stored in the
    /// ContactProduct table.
    /// </summary>
    public class ContactProductData
    {
        public Guid Guid { get; set; }

        public Guid ContactGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public string Reference { get; set; }

        /// <summary>
        /// The contact's price, used as the grade 1 price.
        /// </summary>
        public decimal? Value { get; set; }

        public decimal? Grade2Value { get; set; }

        public decimal? Grade3Value { get; set; }

        public bool Active { get; set; }

        public int? CrateSize { get; set; }

        /// <summary>
        /// The four [Ignore] properties from here down have no column in the map below.
        /// </summary>
        [Ignore]
        public string ProductName { get; set; }

        [Ignore]
        public decimal UnitWeight { get; set; }

        [Ignore]
        public int ProductOrder { get; set; }

        [Ignore]
        public ProductData Product { get; set; }
    }

    public class ContactProductDataMap : ClassMap<ContactProductData>
    {
        public ContactProductDataMap()
        {
            Table("ContactProduct");

            PrimaryKey(p => p.Guid, "CPR_GUID");
            // The contact column is the only one indexed here, so finding a contact's products is
            // the indexed lookup.
            Map(p => p.ContactGuid, "CPR_CON_GUID").Indexed();
            Map(p => p.ProductGuid, "CPR_PRD_GUID");
            // Reference is stored as the contact's code column.
            Map(p => p.Reference, "CPR_CODE");
            Map(p => p.Value, "CPR_PRICE");
            Map(p => p.Grade2Value, "CPR_GRADE2_PRICE");
            Map(p => p.Grade3Value, "CPR_GRADE3_PRICE");
            Map(p => p.Active, "CPR_ACTIVE");
            Map(p => p.CrateSize, "CPR_CRATE_SIZE");
        }
    }
}
