/*
 * Reads one house's picking totals for a single day, summing quantity per product, and returns
 * them unchanged as read-only data.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingHouseTotalRequestHandler : DatabaseRequestHandler<GetPickingHouseTotalRequest, GetPickingHouseTotalResponse>
    {

        public GetPickingHouseTotalRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetPickingHouseTotalResponse Handle(GetPickingHouseTotalRequest request)
        {
            // Grouping by house, date and product yields one row per product. Because only the
            // date part is passed, a Date with any time of day matches the same rows.
            List<PickingHouseTotalData> pickingHouseTotals = Database.Query<PickingHouseTotalData>("SELECT PHT_HSE_GUID, PHT_DATE, PHT_PRD_GUID, SUM(PHT_QUANTITY) [PHT_QUANTITY] FROM PickingHouseTotal WHERE PHT_DATE=? AND +PHT_HSE_GUID=? GROUP BY  PHT_HSE_GUID, PHT_DATE, PHT_PRD_GUID ", request.Date.Date, request.HouseGuid);

            return new GetPickingHouseTotalResponse
            {
                Totals = pickingHouseTotals
            };

        }


        
    }
}
