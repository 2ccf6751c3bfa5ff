/*
 * Finds the last picking date. It takes the latest PickingTotal date with positive weight, or the
 * later PickingHouseTotal date if there is one, and defaults to today when neither table has a
 * date.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetLastDatePickedRequestHandler : DatabaseRequestHandler<GetLastDatePickedRequest, GetLastDatePickedResponse>
    {
        public GetLastDatePickedRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetLastDatePickedResponse Handle(GetLastDatePickedRequest request)
        {
            DateTime? maxDate = Database.ExecuteScalar<DateTime?>("SELECT MAX(PTL_DATE) FROM PickingTotal Where PTL_WEIGHT>0");

            // MinValue marks "no date found"; it never equals today, so in that case the second
            // query still runs.
            DateTime lastDate = DateTime.MinValue;

            if (maxDate.HasValue)
            {
                lastDate = maxDate.Value;
            }

            // Returns at once when picking totals already reach today, which skips the house
            // query.
            if (lastDate.Date == DateTime.Now.Date)
            {
                return new GetLastDatePickedResponse() { Date = lastDate };
            }

            DateTime? maxHouseDate = Database.ExecuteScalar<DateTime?>("SELECT MAX(PHT_DATE) as [Date] FROM PickingHouseTotal");
           
            if (maxHouseDate.HasValue)
            {
                if (maxHouseDate.Value > lastDate)
                {
                    lastDate = maxHouseDate.Value;
                }
            }

            // Falls back to today only when neither query produced a date.
            if (lastDate == DateTime.MinValue)
            {
                lastDate = DateTime.Now.Date;
            }

            return new GetLastDatePickedResponse() { Date = lastDate };
        }
    }
}
