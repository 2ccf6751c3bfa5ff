/*
 * Loads one house cycle with its house attached, plus the per-day pick records for that cycle as
 * date, flush and weight tuples in date order. The handler is read-only. FlushDate is only the row
 * shape the query maps into before each row is copied into a tuple.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCycleFlushDatesRequest : Request
    {
        public GetCycleFlushDatesRequest(Guid cycleGuid)
        {
            CycleGuid = cycleGuid;
        }

        public Guid CycleGuid { get; private set; }
    }

    public class GetCycleFlushDatesRequestHandler: DatabaseRequestHandler<GetCycleFlushDatesRequest, GetCycleFlushDatesResponse>
    {
        public GetCycleFlushDatesRequestHandler(IDatabase database): base(database)
        {
            ReadOnly = true;
        }

        public override GetCycleFlushDatesResponse Handle(GetCycleFlushDatesRequest request)
        {
            // The cycle's HouseGuid is the key for its house, which is set on cycle.House so
            // callers get both in one object.
            var cycle = Database.Get<HouseCycleData>(request.CycleGuid);
            var house = Database.Get<HouseData>(cycle.HouseGuid);
            cycle.House = house;
            var dates = new List<Tuple<DateTime, int, decimal>>();
            // The callback adds one tuple per HouseTotal row, with Item1 the date, Item2 the flush
            // number and Item3 the weight; a cycle with no rows gives an empty list.
            Database.Query<FlushDate>("SELECT HTL_DATE [Date], HTL_FLUSH Flush, HTL_WEIGHT [Weight] FROM HouseTotal WHERE HTL_HCY_GUID=? ORDER BY HTL_DATE ",
                                      t => dates.Add(new Tuple<DateTime, int, decimal>(t.Date, t.Flush, t.Weight)), request.CycleGuid);

            return new GetCycleFlushDatesResponse {Cycle = cycle, Dates = dates};
        }
    }

    public class FlushDate
    {
        public DateTime Date { get; set; }
        public int Flush { get; set; }
        public decimal Weight { get; set; }
    }

    public class GetCycleFlushDatesResponse: Response
    {
        public HouseCycleData Cycle{ get; set; }
        public List<Tuple<DateTime, int, decimal>> Dates { get; set; }
    }
}
