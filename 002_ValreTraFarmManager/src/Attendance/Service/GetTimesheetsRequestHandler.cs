/*
 * Builds one timesheet per picker from the time rows in a date range. Handle gets every picker,
 * active or not, through a nested GetPickersRequest and keys them by Guid. It reads the rows
 * sorted by picker, date and start, and groups consecutive rows into Timesheet objects. It can
 * then drop timesheets by work type, and finally has each remaining timesheet calculate its
 * totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Attendance.Entities;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimesheetsRequestHandler : DatabaseRequestHandler<GetTimesheetsRequest, GetTimesheetsResponse>
    {
        public GetTimesheetsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetTimesheetsResponse Handle(GetTimesheetsRequest request)
        {

            List<PickerData> pickers = this.Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest() { ActiveOnly = false }).Pickers;
            // ToDictionary throws if two pickers share a Guid. Inactive pickers are included so
            // that old rows still find their picker.
            Dictionary<Guid, PickerData> pickerDictionary = pickers.ToDictionary(p => p.Guid);

            // fetch all
            List<TimeData> rows = Database.Query<TimeData>("SELECT * FROM [Time] where TMS_DATE>=? AND TMS_DATE<=? ORDER BY TMS_PKR_GUID, TMS_DATE asc, TMS_STARTTIME asc", request.FromDate.Date, request.ToDate.Date);

            // Grouping depends on the ORDER BY: each picker's rows arrive together, so a change of
            // Guid means a new timesheet starts. For example, rows A-Mon, A-Tue, B-Mon produce two
            // timesheets, holding two rows and one row.
            Guid lastPicker = Guid.Empty;

            Timesheet lastTimesheet = null;

            List<Timesheet> timesheets = new List<Timesheet>();

            foreach (TimeData time in rows)
            {
                // Rows whose Total is still 0 are skipped. ClockOffRequestHandler sets Total when
                // a record is closed.
                if (time.Total == 0)
                {
                    continue;
                }

                if (lastPicker != time.PickerGuid)
                {
                    lastPicker = time.PickerGuid;

                    lastTimesheet = new Timesheet();
                    // The indexer throws KeyNotFoundException if a row names a picker that
                    // GetPickersRequest did not return.
                    lastTimesheet.Picker = pickerDictionary[lastPicker];
                    lastTimesheet.WorkType = lastTimesheet.Picker.WorkType;
                    timesheets.Add(lastTimesheet);
                }

                // lastTimesheet is null only before any timesheet exists, that is, for leading
                // rows whose picker Guid equals Guid.Empty. The null-conditional call drops those
                // rows.
                lastTimesheet?.Add(time);
            }

            // do we want to filter by work type
            if (request.WorkType != null)
            {
                // Matches on the picker's default work type, not on each row's work type.
                // Timesheets whose picker has no work type are removed.
                timesheets = timesheets.Where(ts => ts.WorkType?.Guid == request.WorkType.Guid).ToList();
            }

            foreach (Timesheet timesheet in timesheets)
            {
                // Totals are calculated only for the timesheets that survive the filter.
                timesheet.CalculateTotals();
            }

            return new GetTimesheetsResponse { Timesheets = timesheets };
        }
    }
}
