/*
 * Collects what an attendance view for a date range needs. It loads the pickers and work types,
 * the active houses, the KioskTimePerHouse setting and all attendance types. It then loads the
 * Time and Attendance rows whose dates fall within FromDate to ToDate inclusive. Lookups keyed by
 * Guid link each row to its picker, work type and attendance type. Every linked row marks its
 * picker Active, so the returned picker list also includes anyone who has rows in range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Attendance.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadAttendanceRequestHandler : DatabaseRequestHandler<LoadAttendanceRequest, LoadAttendanceResponse>
    {
        public LoadAttendanceRequestHandler(IDatabase database) : base(database)
        {
        }

        public override LoadAttendanceResponse Handle(LoadAttendanceRequest request)
        {
            var pickersResponse = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest());
            var housesResponse = Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest { ActiveOnly = true });
            var allowShowHousesResponse = Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("KioskTimePerHouse"));
            var showHouses = allowShowHousesResponse.Value;
            var workTypes = pickersResponse.WorkTypes;
            // ToDictionary throws if two work types, pickers or attendance types share a Guid.
            var wktDictionary = workTypes.ToDictionary(w => w.Guid);
            var pickers = pickersResponse.Pickers;
            var pkrsDictionary = pickers.ToDictionary(p => p.Guid);
            var attList = Database.Query<AttendanceType>("SELECT * FROM AttendanceType order by ATT_NAME ");
            var attendanceTypesDictionary = attList.ToDictionary(at => at.Guid);
            // The callback runs for each loaded row. A PickerGuid missing from the picker lookup
            // throws KeyNotFoundException.
            var times = Database.Query<TimeData>("SELECT * FROM [Time] WHERE TMS_DATE>= ? AND TMS_DATE <= ? ", t =>
            {
                t.Picker = pkrsDictionary[t.PickerGuid];
                // Marking the picker Active is what puts it into the filtered Pickers list below.
                t.Picker.Active = true;
                // A null or empty work type guid leaves WorkType unset rather than failing the
                // lookup.
                if (t.WorkTypeGuid.GetValueOrDefault(Guid.Empty) != Guid.Empty)
                {
                    t.WorkType = wktDictionary[t.WorkTypeGuid.GetValueOrDefault()];
                }
            }, request.FromDate.Date, request.ToDate.Date);
            var attn = Database.Query<Attendance.Data.Attendance>
               ("SELECT * FROM Attendance where ATN_DATE >= ? AND ATN_DATE <= ?", att =>
               {
                   // Attendance rows are keyed by EmployeeGuid into the same picker lookup. Their
                   // attendance type is also marked active.
                   att.Picker = pkrsDictionary[att.EmployeeGuid];
                   att.Picker.Active = true;
                   att.AttendanceType = attendanceTypesDictionary[att.AttendanceTypeGuid];
                   att.AttendanceType.IsActive = true;
               }, request.FromDate.Date, request.ToDate.Date);

            return new LoadAttendanceResponse
            {
                Pickers = new List<PickerData>(pickers.Where(p => p.Active)),
                Attendance = attn,
                Times = times,
                WorkTypes = workTypes,
                AttendanceTypes = attList,
                Houses = housesResponse.Houses,
                AllowShowHouses = string.Equals("Y", showHouses, StringComparison.OrdinalIgnoreCase)
            };
        }
    }
}
