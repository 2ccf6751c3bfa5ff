using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// A picker (employee) on a farm, stored in the Picker table. The name and work type fields
    /// marked Ignore are looked up when the pickers are loaded and are not stored.
    /// </summary>
    public class PickerData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public int Id { get; set; }
        public string Sticker { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Active { get; set; }
        public Guid? WorkTypeGuid { get; set; }
        public string Team { get; set; }
        public string Email { get; set; }
        public string Reference { get; set; }
        public string PPSNumber { get; set; }
        /// <summary>
        /// "Y" or "N", kept as text like the product's MachineEnabled.
        /// </summary>
        public string MachineEnabled { get; set; }
        /// <summary>
        /// "Y" or "N"; callers compare it with "Y" ignoring case.
        /// </summary>
        public string EmailPayslip { get; set; }
        public string EmailPin { get; set; }
        public string Language { get; set; }
        public string Nationality { get; set; }

        [Ignore]
        public string WorkTypeName { get; set; }

        [Ignore]
        public WorkTypeData WorkType { get; set; }

        [Ignore]
        public string LanguageName { get; set; }

        [Ignore]
        public string NationalityName { get; set; }

        /// <summary>
        /// Whole years and months from the start date to the end date, or to today while no end
        /// date is set, as "2 years 3 months".
        /// </summary>
        [Ignore]
        public string ServiceDuration
        {
            get
            {
                var end = (EndDate ?? DateTime.Today).Date;
                var months = (end.Year - StartDate.Year) * 12 + end.Month - StartDate.Month - (end.Day < StartDate.Day ? 1 : 0);
                months = Math.Max(months, 0);
                return string.Format("{0} years {1} months", months / 12, months % 12);
            }
        }

        /// <summary>
        /// Shown as "sticker - forename surname", the form the picking screens use.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1} {2}", Sticker, Forename, Surname);
        }
    }

    public class PickerDataMap : ClassMap<PickerData>
    {
        public PickerDataMap()
        {
            Table("Picker");

            PrimaryKey(p => p.Guid, "PKR_GUID");
            Map(p => p.FarmGuid, "PKR_FRM_GUID");
            Map(p => p.Id, "PKR_ID");
            Map(p => p.Sticker, "PKR_STICKER");
            Map(p => p.Forename, "PKR_NAME");
            Map(p => p.Surname, "PKR_SURNAME");
            Map(p => p.StartDate, "PKR_START_DATE");
            Map(p => p.EndDate, "PKR_END_DATE");
            Map(p => p.Active, "PKR_ACTIVE");
            Map(p => p.WorkTypeGuid, "PKR_WKT_GUID");
            Map(p => p.Team, "PKR_TEAM");
            Map(p => p.Email, "PKR_EMAIL");
            Map(p => p.Reference, "PKR_REFERENCE");
            Map(p => p.PPSNumber, "PKR_PPS_NUMBER");
            Map(p => p.MachineEnabled, "PKR_MACHINE_ENABLED");
            Map(p => p.EmailPayslip, "PKR_EMAIL_PAYSLIP");
            Map(p => p.EmailPin, "PKR_EMAIL_PIN");
            Map(p => p.Language, "PKR_LANGUAGE");
            Map(p => p.Nationality, "PKR_NATIONALITY");
        }
    }
}
