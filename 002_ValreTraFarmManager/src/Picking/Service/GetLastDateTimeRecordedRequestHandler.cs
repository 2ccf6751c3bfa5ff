/*
 * Returns the latest TMS_DATE in the Time table, or today's date when the query yields none.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetLastDateTimeRecordedRequestHandler : DatabaseRequestHandler<GetLastDateTimeRecordedRequest, GetLastDateTimeRecordedResponse>
    {

        public GetLastDateTimeRecordedRequestHandler(IDatabase database) : base(database)
        {
        }

        public override GetLastDateTimeRecordedResponse Handle(GetLastDateTimeRecordedRequest request)
        {
            DateTime? maxDate = Database.ExecuteScalar<DateTime?>("SELECT MAX(TMS_DATE) FROM [Time] ORDER BY TMS_DATE desc LIMIT 1");
            // GetValueOrDefault supplies today only when the scalar comes back null; a date that
            // is found is returned unchanged.
            return new GetLastDateTimeRecordedResponse() { Date = maxDate.GetValueOrDefault(DateTime.Now.Date) };
        }
    }
}
