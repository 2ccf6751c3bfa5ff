/*
 * Lists every house with a flag that shows whether any picking record exists for it on the given
 * day. House data comes from a nested GetHousesRequest. The picked house guids come from one
 * DISTINCT query. The combined list is sorted with picked houses first, then by name.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedHousesRequestHandler : DatabaseRequestHandler<GetPickedHousesRequest, GetPickedHousesResponse>
    {
        public GetPickedHousesRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetPickedHousesResponse Handle(GetPickedHousesRequest request)
        {
            GetHousesResponse housesResponse = Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest());

            // DISTINCT keeps the guids unique, so ToDictionary never meets a duplicate key; the
            // dictionary serves only as a lookup set.
            Dictionary<Guid, Info> pickedHouses = Database.Query<Info>("SELECT DISTINCT PRE_HSE_GUID AS HouseGuid FROM PICKINGRECORD WHERE PRE_DATE=?", request.Date.Date).ToDictionary((i) => i.HouseGuid);
            
            List<PickedHouse> ph = new List<PickedHouse>();
            foreach(HouseData h in housesResponse.Houses)
            {
                ph.Add(new PickedHouse() { House = h, IsPicked = pickedHouses.ContainsKey(h.Guid) });
            }

            ph.Sort((a, b) => 
            {
                // Comparing b to a puts true before false; within each group, names sort in
                // ascending order.
                int sortOrder = b.IsPicked.CompareTo(a.IsPicked);
                if (sortOrder == 0)
                {
                    return a.House.Name.CompareTo(b.House.Name);
                }
                
                return sortOrder;
            });

            return new GetPickedHousesResponse() { Houses = ph };
        }

        /// <summary>
        /// Row shape for the distinct-guid query.
        /// </summary>
        private class Info
        {
            public Guid HouseGuid { get; set; }
        }
    }
}
