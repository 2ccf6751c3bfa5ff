/*
 * Sets a picker's bonus flag for each day in a date range. Days that already have a PickingBonus
 * row are updated, and rows are inserted for the rest. A low-priority change is queued for every
 * day.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickerBonusRequestHandler : DatabaseRequestHandler<UpdatePickerBonusRequest, UpdatePickerBonusResponse>
    {
        private readonly IUserService userService;
        private readonly IChangeTracker changeTracker;

        public UpdatePickerBonusRequestHandler(IDatabase database, IUserService userService, IChangeTracker changeTracker)
            : base(database)
        {
            this.ReadOnly = false;
            this.changeTracker = changeTracker;
            this.userService = userService;
        }

        public override UpdatePickerBonusResponse Handle(UpdatePickerBonusRequest request)
        {
            // Existing rows for this farm and picker in the range are keyed by Date. Two rows on
            // the same date make ToDictionary throw, and a row is matched only when its Date
            // equals the day at midnight.
            var existing = Database.Query<PickerBonus>(
                "SELECT PBO_GUID as Guid, PBO_PKR_GUID as PickerGuid, PBO_BONUS as IsBonus, PBO_DATE as Date "
                + "FROM PickingBonus WHERE PBO_FRM_GUID=? AND PBO_PKR_GUID=? AND PBO_DATE>=? ANd PBO_DATE <=?",
                new object[] { userService.User.FarmGuid, request.Bonus.PickerGuid, request.FromDate.Date, request.ToDate.Date })
                .ToDictionary(b => b.Date);

            DateTime day = request.FromDate.Date;
            // The do-while body runs before the bound is checked, so FromDate is processed even
            // when ToDate is earlier. FromDate at 14:00 with ToDate two days later processes three
            // days.
            do
            {
                PickerBonus bonus;
                var change = new Change();
                change.TableName = "PickingBonus";
                change.Priority = ChangePriority.Low;

                if (!existing.TryGetValue(day, out bonus))
                {
                    var d = new PickingBonusData();
                    d.Guid = Guid.NewGuid();
                    // Each insert overwrites the request's bonus Guid. After the loop it holds the
                    // last inserted row's Guid, or stays as given if every day already had a row.
                    request.Bonus.Guid = d.Guid;
                    d.FarmGuid = userService.User.FarmGuid;
                    d.PickerGuid = request.Bonus.PickerGuid;
                    d.Date = day.Date;
                    d.Bonus = request.Bonus.IsBonus;

                    Database.Insert(d);

                    change.ChangeType = ChangeType.Insert;
                    change.Changes["PBO_GUID"] = d.Guid;
                    change.Changes["PBO_BONUS"] = d.Bonus;
                    change.Changes["PBO_DATE"] = day.Date;
                    change.Changes["PBO_FRM_GUID"] = userService.User.FarmGuid;
                    change.Changes["PBO_PKR_GUID"] = d.PickerGuid;
                }
                else
                {
                    var d = Database.Get<PickingBonusData>(bonus.Guid);
                    d.Bonus = request.Bonus.IsBonus;

                    Database.Update(d);

                    // An update change sends only the key and the new flag, since the other
                    // columns of the existing row are not changed.
                    change.ChangeType = ChangeType.Update;
                    change.Changes["PBO_GUID"] = d.Guid;
                    change.Changes["PBO_BONUS"] = d.Bonus;
                }

                changeTracker.Track(change);
                day = day.AddDays(1);
            }
            while (day <= request.ToDate.Date);

            return new UpdatePickerBonusResponse();
        }
    }
}
