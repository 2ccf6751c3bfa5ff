/*
 * Holds the header of one stock transaction, mapped column by column to the StockTransaction table
 * by StockTransactionDataMap. Contact, Details and Totals have no column in that map and are set
 * apart from it. ContactGuid and Date are the two columns marked Indexed.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// A despatch or receipt of stock for a contact, stored in the StockTransaction table; its
    /// lines and per-product totals are loaded separately.
    /// </summary>
    public class StockTransactionData
    {
        /// <summary>
        /// Both lists are created here and their setters are private, so they are never null on a
        /// new instance and callers add to them rather than replace them.
        /// </summary>
        public StockTransactionData()
        {
            Details = new List<StockTransactionDetailData>();
            Totals = new List<StockTransactionTotalData>();
        }

        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        /// <summary>
        /// Nullable, so a transaction can be stored with no contact at all.
        /// </summary>
        public Guid? ContactGuid { get; set; }

        public string Reference { get; set; }

        public StockTransactionStatus Status { get; set; }

        public StockTransactionDirection Direction { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? VerifiedDate { get; set; }

        public DateTime Date { get; set; }

        public DateTime? IntakeDate { get; set; }

        public decimal Weight { get; set; }

        /// <summary>
        /// Value, Currency and ExchangeRate are all nullable, so a transaction can be stored with
        /// no price information.
        /// </summary>
        public decimal? Value { get; set; }

        public string Currency { get; set; }

        public decimal? ExchangeRate { get; set; }

        public string Notes { get; set; }

        public string Invoice { get; set; }

        [Ignore]
        public ContactData Contact { get; set; }

        [Ignore]
        public List<StockTransactionDetailData> Details { get; private set; }

        [Ignore]
        public List<StockTransactionTotalData> Totals { get; private set; }
    }

    public class StockTransactionDataMap : ClassMap<StockTransactionData>
    {
        public StockTransactionDataMap()
        {
            Table("StockTransaction");

            PrimaryKey(t => t.Guid, "STN_GUID");
            Map(t => t.FarmGuid, "STN_FRM_GUID");
            Map(t => t.ContactGuid, "STN_CON_GUID").Indexed();
            Map(t => t.Reference, "STN_REFERENCE");
            Map(t => t.Status, "STN_STATUS");
            Map(t => t.Direction, "STN_DIRECTION");
            Map(t => t.CreatedDate, "STN_CREATED_DATE");
            Map(t => t.UpdatedDate, "STN_UPDATED_DATE");
            // The property and its column are named differently: VerifiedDate is stored in the
            // authorised-date column, so anything written against column names must use that name.
            Map(t => t.VerifiedDate, "STN_AUTHORISED_DATE");
            Map(t => t.Date, "STN_DATE").Indexed();
            Map(t => t.IntakeDate, "STN_INTAKE_DATE");
            Map(t => t.Weight, "STN_WEIGHT");
            Map(t => t.Value, "STN_VALUE");
            Map(t => t.Currency, "STN_CURRENCY");
            Map(t => t.ExchangeRate, "STN_EXCHANGE_RATE");
            Map(t => t.Notes, "STN_NOTES");
            Map(t => t.Invoice, "STN_INVOICE");
        }
    }
}
