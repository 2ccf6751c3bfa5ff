using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// A pay period from StartDate to EndDate; up to four periods in sequence make a reference
    /// period. Stored in the PayPeriod table.
    /// </summary>
    public class PayPeriodData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public int Year { get; set; }
        public int Week { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int ReferencePeriod { get; set; }
        public int ReferencePeriodSequence { get; set; }
        public decimal? VariancePaid { get; set; }
        /// <summary>
        /// Sum of the variances of the period's pay records.
        /// </summary>
        public decimal VarianceTotal { get; set; }
    }

    public class PayPeriodDataMap : ClassMap<PayPeriodData>
    {
        public PayPeriodDataMap()
        {
            Table("PayPeriod");

            PrimaryKey(p => p.Guid, "PPD_GUID");
            Map(p => p.FarmGuid, "PPD_FRM_GUID");
            Map(p => p.Year, "PPD_YEAR");
            Map(p => p.Week, "PPD_WEEK");
            Map(p => p.StartDate, "PPD_START_DATE").Indexed();
            Map(p => p.EndDate, "PPD_END_DATE");
            Map(p => p.ReferencePeriod, "PPD_REFERENCE_PERIOD").Indexed();
            Map(p => p.ReferencePeriodSequence, "PPD_REFERENCE_PERIOD_SEQUENCE");
            Map(p => p.VariancePaid, "PPD_VARIANCE_PAID");
            Map(p => p.VarianceTotal, "PPD_VARIANCE_TOTAL");
        }
    }
}
