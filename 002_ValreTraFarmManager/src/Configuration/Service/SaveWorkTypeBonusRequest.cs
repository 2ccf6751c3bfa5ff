/*
 * Request to insert or update one work-type bonus, held as an IWorkTypeBonus. A null bonus is
 * rejected with ArgumentNullException at construction. SyncDirection always returns
 * Sync.SyncDirection.Up.
 */
using System;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveWorkTypeBonusRequest : Request
    {
        public SaveWorkTypeBonusRequest(IWorkTypeBonus workTypeBonusData)
        {
            if (workTypeBonusData == null)
            {
                throw new ArgumentNullException("workTypeBonusData");
            }

            // On insert, the handler writes the new Guid back onto this same object.
            WorkTypeBonus = workTypeBonusData;
        }

        public IWorkTypeBonus WorkTypeBonus { get; private set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
