using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// A stock take on a date, taken at the start or the end of the day, stored in the Stock
    /// table; its lines are StockDetail rows.
    /// </summary>
    public class StockData
    {
        public StockData()
        {
            Details = new List<StockDetailData>();
        }

        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        public DateTime Date { get; set; }

        public bool StartOfDay { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public decimal Weight { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// The take's date and whether it was counted at the start or the end of the day, for lists
        /// and captions.
        /// </summary>
        [Ignore]
        public string Display
        {
            get { return string.Format("{0:d} {1}", Date, StartOfDay ? "start of day" : "end of day"); }
        }

        [Ignore]
        public List<StockDetailData> Details { get; private set; }
    }

    public class StockDataMap : ClassMap<StockData>
    {
        public StockDataMap()
        {
            Table("Stock");

            PrimaryKey(s => s.Guid, "STK_GUID");
            Map(s => s.FarmGuid, "STK_FRM_GUID");
            Map(s => s.Date, "STK_DATE").Indexed();
            Map(s => s.StartOfDay, "STK_START_OF_DAY");
            Map(s => s.CreatedDate, "STK_CREATED_DATE");
            Map(s => s.UpdatedDate, "STK_UPDATED_DATE");
            Map(s => s.Weight, "STK_WEIGHT");
            Map(s => s.Notes, "STK_NOTES");
        }
    }
}
