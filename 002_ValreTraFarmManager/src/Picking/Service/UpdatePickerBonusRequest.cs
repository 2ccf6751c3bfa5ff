/*
 * Asks for a picker's bonus flag to be set on every day from FromDate to ToDate inclusive. Only
 * the date parts of both bounds are used, and the sync direction is Up.
 */
using System;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickerBonusRequest : Infrastructure.ServiceLayer.Request
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        public PickerBonus Bonus { get; set; }

        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
