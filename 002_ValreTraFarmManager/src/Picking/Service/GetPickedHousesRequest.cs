/*
 * Names the day for which houses are divided into picked and not picked.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedHousesRequest : Request
    {
        public DateTime Date { get; private set;  }

        public GetPickedHousesRequest(DateTime date)
        {
            Date = date;
        }
    }
}
