/*
 * Picks the most recent date among house totals with positive weight, picking house totals and
 * time records. It falls back to today when all three are empty. Each scalar query may return
 * null; the comparisons that follow keep the largest value that is present.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetDashboardDateRequestHandler : DatabaseRequestHandler<GetDashboardDateRequest, GetDashboardDateResponse>
    {
        public GetDashboardDateRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetDashboardDateResponse Handle(GetDashboardDateRequest request)
        {
            DateTime? houseTotalMaxDate = Database.ExecuteScalar<DateTime?>("SELECT MAX(HTL_DATE) as [Date] FROM HouseTotal WHERE HTL_WEIGHT>0");
            DateTime? houseMaxDate = Database.ExecuteScalar<DateTime?>("SELECT MAX(PHT_DATE) as [Date] FROM PickingHouseTotal");
            DateTime? timeMaxDate = Database.ExecuteScalar<DateTime?>("SELECT MAX(TMS_DATE) as [Date] FROM Time");

            // When all three are empty, the result is today's date with no time part.
            if (!houseTotalMaxDate.HasValue && !houseMaxDate.HasValue && !timeMaxDate.HasValue)
            {
                return new GetDashboardDateResponse() { Date = DateTime.Now.Date };
            }

            // MinValue stands for "no date yet", so any real date wins the comparisons below.
            DateTime maxDate = DateTime.MinValue;

            if (houseTotalMaxDate.HasValue)
            {
                maxDate = houseTotalMaxDate.Value;
            }

            if (houseMaxDate.HasValue)
            {
                if (houseMaxDate.Value > maxDate)
                {
                    maxDate = houseMaxDate.Value;
                }
            }

            if (timeMaxDate.HasValue)
            {
                if (timeMaxDate.Value > maxDate)
                {
                    maxDate = timeMaxDate.Value;
                }
            }

            if (maxDate == DateTime.MinValue)
            {
                maxDate = DateTime.Now.Date;
            }

            // Unlike the fallback, a found date is returned as stored, including any time part.
            return new GetDashboardDateResponse() { Date = maxDate };
        }
    }
}
