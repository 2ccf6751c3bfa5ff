/*
 * Returns one picker's time rows within a date range, ordered by date, without writing.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimeRequestHandler : DatabaseRequestHandler<GetTimeRequest, GetTimeResponse>
    {
        public GetTimeRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetTimeResponse Handle(GetTimeRequest request)
        {
            // Both bounds are inclusive, and FromDate and ToDate are passed as given. Rows on the
            // same date keep whatever order the database returns, because only TMS_DATE is sorted.
            System.Collections.Generic.List<TimeData> result = Database.Query<TimeData>("SELECT * FROM [Time] WHERE TMS_PKR_GUID=? AND TMS_DATE >= ? AND TMS_DATE <= ? ORDER BY TMS_DATE ",
                                                                                                request.PickerGuid,request.FromDate, request.ToDate);
            return new GetTimeResponse {Time = result};
        }
    }
}
