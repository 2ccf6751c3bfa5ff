using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// One picker's pay for one pay period, stored in the PayRecord table. Details and the picker
    /// fields marked Ignore are filled in when the record is loaded and are not stored.
    /// </summary>
    public class PayRecordData : IEmailRecord
    {
        public PayRecordData()
        {
            // Created here so callers can add lines and days without a null check.
            Details = new List<PayRecordDetailData>();
            Time = new List<PayRecordTime>();
        }

        public Guid Guid { get; set; }
        public Guid PayPeriodGuid { get; set; }
        public Guid PickerGuid { get; set; }
        public Guid? WorkTypeGuid { get; set; }
        public decimal? Weight { get; set; }
        public decimal? BonusWeight { get; set; }
        public decimal? TotalWeight { get; set; }
        public decimal? Value { get; set; }
        public decimal? BonusValue { get; set; }
        public decimal? TotalValue { get; set; }
        public decimal? StatutoryValue { get; set; }
        public int? Minutes { get; set; }
        public int? TotalMinutes { get; set; }
        public int? OvertimeMinutes { get; set; }
        public decimal? WeightPerHour { get; set; }
        public decimal? ValuePerHour { get; set; }
        public decimal? VariancePerHour { get; set; }
        public decimal? Target { get; set; }
        public decimal? Variance { get; set; }
        public decimal? TopUp { get; set; }
        public decimal? ActualPay { get; set; }
        public int? DaysWorked { get; set; }
        /// <summary>
        /// The picker's variance over the whole reference period, stored in
        /// PPR_REFERENCE_VARIANCE_TOTAL.
        /// </summary>
        public decimal PayPeriodTotal { get; set; }
        /// <summary>
        /// Records are marked deleted rather than removed.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The Time list as the JSON text stored in PPR_TIME_DATA, in the same form that is synced;
        /// setting it replaces the list, and null or empty text gives an empty list.
        /// </summary>
        public string TimeData
        {
            get { return JsonSerialization.Serialize(Time); }
            set
            {
                Time = string.IsNullOrEmpty(value)
                    ? new List<PayRecordTime>()
                    : JsonSerialization.Deserialize<List<PayRecordTime>>(value) ?? new List<PayRecordTime>();
            }
        }

        [Ignore]
        public List<PayRecordTime> Time { get; private set; }

        [Ignore]
        public List<PayRecordDetailData> Details { get; private set; }

        [Ignore]
        public PickerData Employee { get; set; }

        [Ignore]
        public WorkTypeData WorkType { get; set; }

        [Ignore]
        public string Sticker { get; set; }

        [Ignore]
        public string Forename { get; set; }

        [Ignore]
        public string Surname { get; set; }

        [Ignore]
        public string Reference { get; set; }

        [Ignore]
        public string EmailAddress { get; set; }

        [Ignore]
        public bool EmailPayslip { get; set; }

        [Ignore]
        public string EmailPin { get; set; }

        [Ignore]
        public bool Emailed { get; set; }

        [Ignore]
        public bool Printed { get; set; }

        /// <summary>
        /// A payslip is emailed only when the picker asked for it and has a non-blank address.
        /// </summary>
        [Ignore]
        public bool ShouldEmail
        {
            get { return EmailPayslip && !string.IsNullOrWhiteSpace(EmailAddress); }
        }

        [Ignore]
        public string FileType
        {
            get { return "Payslip"; }
        }

        /// <summary>
        /// Total time in hours, rounded to 2 places; 125 minutes gives 2.08. Null without a total.
        /// </summary>
        [Ignore]
        public decimal? DecimalHours
        {
            get
            {
                if (!TotalMinutes.HasValue)
                {
                    return null;
                }
                return Math.Round((decimal)TotalMinutes.Value / 60, 2);
            }
        }
    }

    public class PayRecordDataMap : ClassMap<PayRecordData>
    {
        public PayRecordDataMap()
        {
            Table("PayRecord");

            PrimaryKey(r => r.Guid, "PPR_GUID");
            // Indexed because records are fetched by their pay period and by their picker.
            Map(r => r.PayPeriodGuid, "PPR_PPD_GUID").Indexed();
            Map(r => r.PickerGuid, "PPR_PKR_GUID").Indexed();
            Map(r => r.WorkTypeGuid, "PPR_WKT_GUID");
            Map(r => r.Weight, "PPR_WEIGHT");
            Map(r => r.BonusWeight, "PPR_BONUS_WEIGHT");
            Map(r => r.TotalWeight, "PPR_TOTAL_WEIGHT");
            Map(r => r.Value, "PPR_VALUE");
            Map(r => r.BonusValue, "PPR_BONUS_VALUE");
            Map(r => r.TotalValue, "PPR_TOTAL_VALUE");
            Map(r => r.StatutoryValue, "PPR_STATUTORY_VALUE");
            Map(r => r.Minutes, "PPR_MINUTES");
            Map(r => r.TotalMinutes, "PPR_TOTAL_MINUTES");
            Map(r => r.OvertimeMinutes, "PPR_OVERTIME_MINUTES");
            Map(r => r.WeightPerHour, "PPR_WEIGHT_PER_HOUR");
            Map(r => r.ValuePerHour, "PPR_VALUE_PER_HOUR");
            Map(r => r.VariancePerHour, "PPR_VARIANCE_PER_HOUR");
            Map(r => r.Target, "PPR_TARGET");
            Map(r => r.Variance, "PPR_VARIANCE");
            Map(r => r.TopUp, "PPR_TOPUP");
            Map(r => r.ActualPay, "PPR_ACTUAL_PAY");
            Map(r => r.DaysWorked, "PPR_DAYS_WORKED");
            Map(r => r.PayPeriodTotal, "PPR_REFERENCE_VARIANCE_TOTAL");
            Map(r => r.IsDeleted, "PPR_DELETED");
            Map(r => r.TimeData, "PPR_TIME_DATA");
        }
    }
}
