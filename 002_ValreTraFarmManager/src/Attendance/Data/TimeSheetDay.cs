/*
 * Collects one picker's time entries for a single day and derives the day's span, worked minutes
 * and break minutes from them.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Attendance.Data
{
    public class TimeSheetDay
    {
        public TimeSheetDay()
        {
            this.Entries = new List<TimeData>();
        }

        public DateTime Date { get; set; }

        public List<TimeData> Entries { get; }

        public DateTime? StartTime { get; set; }
        public DateTime? FinishTime { get; set; }

        public int TotalTime { get; set; }
        public int WorkingTime { get; set; }

        public int BreakTime { get; set; }

        /// <summary>
        /// The start becomes the earliest entry start and the finish the latest entry end, each as
        /// a time of day placed on Date. Working time is the sum of the entry totals, and break
        /// time is whatever part of the span is not worked. Entries 07:00-12:00 with total 270 and
        /// 12:30-16:00 with total 210 give a span of 540, working time 480 and breaks 60. StartTime
        /// and FinishTime are not cleared first, so values already set take part in the comparison.
        /// </summary>
        public void CalculateAndSort()
        {
            this.TotalTime = 0;
            this.WorkingTime = 0;
            this.BreakTime = 0;

            DateTime date = this.Date.Date;

            foreach (var entry in this.Entries)
            {
                if(!this.StartTime.HasValue && entry.StartTime.HasValue)
                {
                    this.StartTime = date.Add(entry.StartTime.Value.TimeOfDay);
                }
                else if(entry.StartTime.HasValue && this.StartTime.HasValue)
                {
                    if(this.StartTime.Value.TimeOfDay > entry.StartTime.Value.TimeOfDay)
                    {
                        this.StartTime = date.Add(entry.StartTime.Value.TimeOfDay);
                    }
                }

                if(!this.FinishTime.HasValue && entry.EndTime.HasValue)
                {
                    this.FinishTime = date.Add(entry.EndTime.Value.TimeOfDay);
                }
                else if (entry.EndTime.HasValue && this.FinishTime.HasValue)
                {
                    if(this.FinishTime.Value.TimeOfDay < entry.EndTime.Value.TimeOfDay)
                    {
                        this.FinishTime = date.Add(entry.EndTime.Value.TimeOfDay);
                    }
                }

                this.WorkingTime += entry.Total;
            }
            
            // Entries without a start time sort as midnight, ahead of the others.
            this.Entries.Sort((l, r) => l.StartTime.GetValueOrDefault().TimeOfDay.CompareTo(r.StartTime.GetValueOrDefault().TimeOfDay));

            this.WorkingTime = (int)TimeSpan.FromMinutes(this.WorkingTime).TotalMinutes;

            if(this.StartTime.HasValue && this.FinishTime.HasValue)
            {
                this.TotalTime = (int)(this.FinishTime.Value - this.StartTime.Value).TotalMinutes;
            }

            // With no start or no finish, TotalTime stays 0, so BreakTime comes out as minus the
            // working time.
            this.BreakTime = this.TotalTime - this.WorkingTime;
        }
    }
}
