/*
 * Holds one contact row and maps it to the Contact table through ContactDataMap, which binds each
 * stored property to a named column. Single-letter currency codes are widened to three-letter
 * codes as they are assigned. The Y/N flag columns are exposed as booleans through wrapper
 * properties that read and write the mapped string columns. The product and forecast lists are not
 * mapped columns and start empty from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    public class ContactData 
    {
        private string currency;

        /// <summary>
        /// Both lists are created here and have private setters, so callers add to them rather than
        /// replace them, and a new instance starts with empty lists rather than null.
        /// </summary>
        public ContactData()
        {
            Products          = new List<ContactProductData>();
            ContactForecasts  = new List<ContactForecast>();
        }

        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }
        
        public string Reference { get; set; }

        public string Currency
        {
            get { return currency; }
            // Runs on every assignment, including when the column is loaded: "S" becomes "GBP",
            // "E" becomes "EUR", and anything else, including null, is kept as given.
            set
            {
                if (string.Equals("S", value))
                {
                    currency = "GBP";
                }
                else if (string.Equals("E", value))
                {
                    currency = "EUR";
                }
                else
                {
                    currency = value;
                }
            }
        }

        public bool Active { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool IsSupplier { get; set; }

        public bool IsCustomer { get; set; }

        public string SystemCode { get; set; }

        [Ignore]
        public bool ShowGrades
        {
            // Only the exact string "Y" reads as true; "N", null or any other value reads as
            // false. Setting writes "Y" or "N", so the mapped string column carries the value.
            get { return string.Equals(ShowGradesString, "Y"); }
            set { ShowGradesString = value ? "Y" : "N"; }
        }

        public string ShowGradesString { get; set; }

        [Ignore]
        public bool RestrictProducts
        {
            // Uses the same Y/N rule as ShowGrades, over RestrictProductString.
            get { return string.Equals(RestrictProductString, "Y"); }
            set { RestrictProductString = value ? "Y" : "N"; }
        }

        public string RestrictProductString { get; set; }

        [Ignore]
        public List<ContactProductData> Products { get; private set; }

        [Ignore]
        public ILookup<Guid, ContactProductData> ProductLookup { get; set; }
        
        [Ignore]
        public List<ContactForecast> ContactForecasts { get; private set; }
    }

    /// <summary>
    /// The boolean wrappers and the lists are left out of the mapping, so only their string backing
    /// properties reach the table.
    /// </summary>
    public class ContactDataMap : ClassMap<ContactData>
    {
        public ContactDataMap()
        {
            Table("Contact");

            PrimaryKey(c => c.Guid, "CON_GUID");
            Map(c => c.FarmGuid, "CON_FRM_GUID");
            Map(c => c.Reference, "CON_REF");
            Map(c => c.Currency, "CON_CURRENCY");
            Map(c => c.Active, "CON_ACTIVE");
            Map(c => c.Name, "CON_NAME");
            Map(c => c.Email, "CON_EMAIL");
            Map(c => c.IsSupplier, "CON_IS_SUPPLIER");
            Map(c => c.IsCustomer, "CON_IS_CUSTOMER");
            Map(c => c.SystemCode, "CON_SYSTEM_CODE");
            Map(c => c.ShowGradesString, "CON_SHOW_GRADES");
            Map(c => c.RestrictProductString, "CON_RESTRICT_PRODUCTS");
        }
    }
}
