/*
 * Holds the bonus to delete; the handler reads its Guid straight away, which the null check here
 * allows. The sync direction is Up for every instance.
 */
using System;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Asks to delete one bonus, and a null bonus is rejected at construction.
    /// </summary>
    public class DeleteWorkTypeBonusRequest : Request
    {
        public DeleteWorkTypeBonusRequest(IWorkTypeBonus workTypeBonus)
        {
            if (workTypeBonus == null)
            {
                throw new ArgumentNullException("workTypeBonus");
            }

            WorkTypeBonus = workTypeBonus;
        }

        public IWorkTypeBonus WorkTypeBonus { get; private set; }

        public override SyncDirection? SyncDirection
        {
            // Fixed; it does not depend on the bonus.
            get { return Sync.SyncDirection.Up; }
        }
    }
}
