/*
 * Builds the bonus list for the current user's farm on one day. It fetches active pickers through
 * a nested GetPickersRequest, then loads that day's PickingBonus rows for the farm, keyed by
 * picker. It returns one entry per active picker, in the picker list's order. An entry reuses the
 * stored row when there is one, or starts a fresh unsaved one, and each is labelled with sticker
 * and full name.
 */
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickerBonusRequestHandler : DatabaseRequestHandler<GetPickerBonusRequest, GetPickerBonusResponse>
    {
        private readonly IUserService userService;

        public GetPickerBonusRequestHandler(IDatabase database, IUserService userService) : base(database)
        {
            ReadOnly = true;
            this.userService = userService;
        }

        public override GetPickerBonusResponse Handle(GetPickerBonusRequest request)
        {
            List<PickerData> pickers = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest
            {
                ActiveOnly = true
            }).Pickers;

            // ToDictionary throws if two rows for the same farm and date share a picker guid. Only
            // the date part of FromDate is compared. Rows for pickers missing from the active list
            // are read but never returned.
            Dictionary<Guid, PickerBonus> bonuses = Database.Query<PickerBonus>("SELECT PBO_GUID as Guid, PBO_PKR_GUID as PickerGuid, PBO_BONUS as IsBonus FROM PickingBonus WHERE PBO_FRM_GUID=? AND PBO_DATE=?", userService.User.FarmGuid, request.FromDate.Date)
                .ToDictionary(p => p.PickerGuid, p => p);


            var results = new List<PickerBonus>();

            foreach (var picker in pickers)
            {
                PickerBonus pickerBonus;
                if (!bonuses.TryGetValue(picker.Guid, out pickerBonus))
                {
                    // A picker with no stored row gets a new PickerBonus whose Guid and IsBonus
                    // keep their default values.
                    pickerBonus = new PickerBonus();
                    pickerBonus.PickerGuid = picker.Guid;
                }

                // Sticker 12, forename A and surname B give "12 - A B".
                pickerBonus.PickerName = string.Format("{0} - {1} {2}", picker.Sticker, picker.Forename, picker.Surname);
                results.Add(pickerBonus);
            }

            return new GetPickerBonusResponse
            {
                Pickers = results
            };
        }
    }
}
