/*
 * Immutable request naming a house, a cycle, a flush number and a date; the handler reports yield
 * for that flush from its first recorded day through this date, and for the date alone.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetFlushYieldInformationRequest : Request
    {
        public GetFlushYieldInformationRequest(DateTime date, Guid houseGuid, int flush, Guid cycleGuid)
        {
            HouseGuid = houseGuid;
            Date = date;
            Flush = flush;
            CycleGuid = cycleGuid;
        }

        public Guid HouseGuid { get; private set; }
        public DateTime Date { get; private set; }
        public int Flush { get; private set; }
        public Guid CycleGuid { get; private set; }
    }
}
