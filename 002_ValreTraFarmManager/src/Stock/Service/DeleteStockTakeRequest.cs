/*
 * Request naming the stock take to delete by its guid; its sync direction is always Up.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteStockTakeRequest : Request
    {
        public Guid Guid { get; private set; }

        public DeleteStockTakeRequest(Guid guid)
        {
            Guid = guid;
        }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
