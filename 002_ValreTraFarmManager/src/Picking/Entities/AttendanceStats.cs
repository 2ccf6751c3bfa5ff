/*
 * Holds one worker's attendance row for a dashboard. It joins a calendar Date with separate start
 * and end times, and builds display text from the sticker, name, type and break count.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
    public class AttendanceStats
    {
        public string Sticker { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// The setter discards any value. The getter always rebuilds the text as sticker, name and
        /// surname joined by single spaces, so a null part leaves an empty slot between the spaces.
        /// </summary>
        public string Fullname
        {
            get { return String.Format("{0} {1} {2}", Sticker, Name, Surname); }
            set { }
        }

        public Guid? Worktype { get; set; }

        public string Type { get; set; }

        public string TypeDescription
        {
            get
            {
                // With zero breaks the plain Type is shown. Otherwise the localized text is
                // formatted with Type as the first argument and Breaks as the second.
                if (this.Breaks != 0)
                {
                    return String.Format(Locale.Current.GetText("DASHBOARD_BREAKS_DESCRIPTION"), this.Type, this.Breaks);
                }
                else
                {
                    return this.Type;
                }
            }
            set { }
        }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public DateTime? Start
        {
            get
            {
                if (!StartTime.HasValue)
                {
                    return null;
                }

                // Keeps only the hour, minute and second of StartTime and puts them on Date's day,
                // so a StartTime of 07:30:15.500 becomes 07:30:15 on that day.
                return new DateTime(Date.Year, Date.Month, Date.Day, StartTime.Value.Hour, StartTime.Value.Minute, StartTime.Value.Second);
            }
        }

        public DateTime? End
        {
            get
            {
                if (!EndTime.HasValue)
                {
                    return null;
                }

                return new DateTime(Date.Year, Date.Month, Date.Day, EndTime.Value.Hour, EndTime.Value.Minute, EndTime.Value.Second);
            }
        }

        public int Breaks { get; set; }

        public int TotalMinutes { get; set; }
    }
}
