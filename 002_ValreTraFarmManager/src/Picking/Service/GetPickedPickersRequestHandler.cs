/*
 * Builds the list of active pickers for one house and day, each flagged by whether it has any
 * picking record there, sorted with picked pickers first. It asks the pickers handler for active
 * pickers through Execute, reads the distinct picker guids from PICKINGRECORD into a dictionary
 * and marks each picker by key lookup. The handler only reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedPickersRequestHandler : DatabaseRequestHandler<GetPickedPickersRequest, GetPickedPickersResponse>
    {
        public GetPickedPickersRequestHandler(IDatabase database) : base(database)
        {
            this.ReadOnly = true;
        }
        public override GetPickedPickersResponse Handle(GetPickedPickersRequest request)
        {
            var pickers = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = true }).Pickers;
            // Date.Date drops the time of day, so any time within the day matches the same date.
            // DISTINCT keeps each guid once, which ToDictionary needs because it throws on a
            // duplicate key.
            var pickedPickerInfos = Database.Query<Info>(
                    "SELECT DISTINCT PRE_PKR_GUID AS PickerGuid " +
                    "FROM PICKINGRECORD " +
                    "WHERE PRE_DATE=? AND PRE_HSE_GUID=?",
                    request.Date.Date, request.HouseGuid)
                .ToDictionary(i => i.PickerGuid);
            var pickedPickers = new List<PickedPicker>();
            // Only active pickers are looped over, so records of inactive pickers leave no entry
            // in the result.
            foreach (var p in pickers)
            {
                var pp = new PickedPicker();
                pp.Picker = p;
                pp.IsPicked = pickedPickerInfos.ContainsKey(p.Guid);
                pickedPickers.Add(pp);
            }
            pickedPickers.Sort((a, b) =>
            {
                // Comparing b to a puts true before false. Ties are ordered by ascending Sticker,
                // so with stickers 5 (picked), 2 and 9 (unpicked) the result is 5, 2, 9.
                int r = b.IsPicked.CompareTo(a.IsPicked);
                if (r == 0)
                    r = a.Picker.Sticker.CompareTo(b.Picker.Sticker);
                return r;
            });
            return new GetPickedPickersResponse(pickedPickers);
        }
        class Info
        {
            public Guid PickerGuid { get; set; }
        }
    }
}
