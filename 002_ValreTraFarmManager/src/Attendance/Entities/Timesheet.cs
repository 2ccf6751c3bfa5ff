/*
 * Builds a per-picker timesheet for emailing. Add files each time entry under its calendar date
 * and creates a TimeSheetDay the first time a date appears. CalculateTotals, run after all entries
 * are added, computes each day and orders the days by date. The email fields are read from Picker
 * and come out null when no picker is set.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Picking.Data;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Attendance.Entities
{
    public class Timesheet : IEmailRecord
    {
        public Timesheet()
        {
            // The dictionary finds a day by its date, and the list keeps the days for ordered
            // output; Add keeps the two in step.
            this.TimeEntries = new Dictionary<DateTime, TimeSheetDay>();
            this.Entries = new List<TimeSheetDay>();
        }

        public PickerData Picker { get; set; }
        public WorkTypeData WorkType { get; set; }
        
        public Dictionary<DateTime, TimeSheetDay> TimeEntries { get; private set; }
        public List<TimeSheetDay> Entries { get; private set; }

        public void Add(TimeData entry)
        {
            TimeSheetDay day;

            // The key is the date without its time, so entries at different times of the same day
            // share one TimeSheetDay.
            if(!this.TimeEntries.TryGetValue(entry.Date.Date, out day))
            {
                day = new TimeSheetDay();
                day.Date = entry.Date.Date;
                this.TimeEntries[entry.Date.Date] = day;

                this.Entries.Add(day);
            }

            day.Entries.Add(entry);
        }

        public void CalculateTotals()
        {
            foreach(var day in this.Entries)
            {
                day.CalculateAndSort();
            }
            
            this.Entries.Sort((le, re) => le.Date.CompareTo(re.Date));
        }

        public string EmailAddress => Picker?.Email;
        public bool Emailed { get; set; }
        /// <summary>
        /// True only for a picker with a non-blank email.
        /// </summary>
        public bool ShouldEmail { get { return !string.IsNullOrWhiteSpace(this.Picker?.Email); } }
        public string Forename => Picker?.Forename;
        public string Surname => Picker?.Surname;
        public string Sticker => Picker?.Sticker;
        public string EmailPin => Picker?.EmailPin;

        public string FileType => "Timesheet";

        #region Overrides

        public override string ToString()
        {
            // Picker must be set here, unlike the null-checked members above.
            return this.Picker.Sticker + " " + this.Picker.Forename + " " + this.Picker.Surname;
        }

        #endregion
    }
}
