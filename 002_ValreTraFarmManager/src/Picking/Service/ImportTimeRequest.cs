/*
 * Request to import worked minutes for one date, as pairs of picker and minute count, marked to
 * sync upward.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class ImportTimeRequest : Request
    {
        public DateTime Date { get; private set; }
        /// <summary>
        /// Item2 is the minutes worked by that picker on Date.
        /// </summary>
        public List<Tuple<PickerData, int>> Data { get; private set; }
        public override SyncDirection? SyncDirection => Sync.SyncDirection.Up;

        public ImportTimeRequest(DateTime date, List<Tuple<PickerData, int>> data)
        {
            Date = date;
            Data = data;
        }
    }
}
