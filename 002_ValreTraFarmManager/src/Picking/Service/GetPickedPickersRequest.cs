/*
 * Pairs a day with a house guid; the constructor sets both, and they cannot be changed afterwards.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedPickersRequest : Request
    {
        public DateTime Date { get; private set; }
        public Guid HouseGuid { get; private set;  }

        public GetPickedPickersRequest(DateTime date, Guid houseGuid)
        {
            Date = date;
            HouseGuid = houseGuid;
        }
    }
}
