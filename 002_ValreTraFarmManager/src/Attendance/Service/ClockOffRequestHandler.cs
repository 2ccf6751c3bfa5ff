/*
 * Closes a picker's open time record for a day. Handle finds the record, CalculateTotalAndBreaks
 * sets the worked minutes and the break minutes, the row is updated, and then a low-priority
 * Update change is passed to the change tracker. If no open record exists, nothing is written or
 * tracked.
 */
using System.Linq;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOffRequestHandler : DatabaseRequestHandler<ClockOffRequest, ClockOffResponse>
    {
        readonly IChangeTracker changeTracker;

        public ClockOffRequestHandler(IDatabase database, IChangeTracker changeTracker) : base(database)
        {
            this.changeTracker = changeTracker;
        }

        public override ClockOffResponse Handle(ClockOffRequest request)
        {
            // Open means TMS_ENDTIME is still null. If more than one row matches, FirstOrDefault
            // takes the first one the query returns.
            TimeData time = Database.Query<TimeData>("SELECT * FROM Time where TMS_DATE=? AND TMS_PKR_GUID=? AND TMS_ENDTIME IS NULL", request.Time.Date,
                                                                                 request.Picker.Guid).FirstOrDefault();

            if (time == null)
            {
                return new ClockOffResponse();
            }

            time.EndTime = request.Time;

            // This must run after EndTime is set, because the calculation reads it.
            CalculateTotalAndBreaks(time);

            Database.Update(time);

            Change change = new Change();
            change.TableName = "Time";
            change.ChangeType = ChangeType.Update;
            change.Priority = ChangePriority.Low;

            change.Changes.Add("TMS_GUID", time.Guid);
            // End time is sent as a short time string, formatted by the current culture, and not
            // as a DateTime.
            change.Changes.Add("TMS_ENDTIME", time.EndTime.Value.ToShortTimeString());
            change.Changes.Add("TMS_BREAKS", time.Breaks);
            change.Changes.Add("TMS_TOTAL", time.Total);
            change.Changes.Add("TMS_HSE_GUID", time.HouseGuid);
            
            changeTracker.Track(change);

            return new ClockOffResponse();
        }

        /// <summary>
        /// Computes minutes from the time-of-day parts only. For example, start 07:30 (450) and end
        /// 16:15 (975) give 525. Breaks that count are fixed-duration and not set-time, and must
        /// have a TimeFromStart at or below the worked minutes. With breaks at 120 min (15) and 300
        /// min (30), Breaks is 45 and Total is 480.
        /// </summary>
        void CalculateTotalAndBreaks(TimeData time)
        {
            int totalMinutes = (int)(time.EndTime.Value.TimeOfDay.TotalMinutes - time.StartTime.Value.TimeOfDay.TotalMinutes);

            // If there is no work type, Breaks keeps whatever value the record already had, and
            // Total subtracts that value.
            if (time.WorkTypeGuid != null)
            {
                int mins = Database.Query<WorkTypeBreakData>("SELECT * FROM WorkTypeBreak WHERE BRK_WKT_GUID=?", time.WorkTypeGuid.Value).Where(workTypeBreakData => !workTypeBreakData.IsSetTime && workTypeBreakData.IsFixedDuration && workTypeBreakData.TimeFromStart <= totalMinutes).Sum(workTypeBreakData => workTypeBreakData.FixedDuration);
                
                time.Breaks = mins;
            }


            time.Total = totalMinutes - time.Breaks;
        }
    }
}
