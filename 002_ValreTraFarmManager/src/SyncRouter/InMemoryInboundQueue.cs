/*
 * Keeps inbound transactions in a list until Pop applies them all in one database transaction.
 * Push validates and appends. Pop sorts by priority then outbound id, hands each item to the
 * callback and advances the loaded client anchor per item, saving the anchor only after the list
 * is drained. Nothing is stored between runs, so any failure empties the list rather than leaving
 * part of it for later.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.SyncRouter
{
	public class InMemoryInboundQueue : Sync.Storage.IInboundQueue
	{
		private readonly Infrastructure.Data.IDatabase db;
		private readonly Sync.Storage.IAnchorStorage anchorStorage;
		private readonly List<InboundItem> queue = new List<InboundItem>();

		public InMemoryInboundQueue(Infrastructure.Data.IDatabase db, Sync.Storage.IAnchorStorage anchorStorage)
		{

			if (db == null)
			{
				throw new ArgumentNullException(nameof(db));
			}

			if (anchorStorage == null)
			{
				throw new ArgumentNullException(nameof(anchorStorage));
			}

			this.db = db;
			this.anchorStorage = anchorStorage;
		}

		public void Push(Guid subscriptionGuid, Guid farmGuid, Sync.Transaction transaction)
		{
			if (subscriptionGuid == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(subscriptionGuid));
			}

			Sync.TransactionValidator.Validate(transaction);

			queue.Add(
					  new InboundItem()
					  {
						  subid = subscriptionGuid,
						  farmGuid = farmGuid,
						  t = transaction
					  }
					 );
		}

		/// <summary>
		/// Items are passed with -1 as their inbound id because this queue keeps no stored ids.
		/// Returns false both when the list is empty and after it has been drained.
		/// </summary>
		public bool Pop(Action<Guid, Guid, int, Sync.Transaction> callback)
		{
			if (callback == null)
			{
				throw new ArgumentNullException(nameof(callback));
			}

			if (queue.Count == 0)
			{
				return false;
			}

			// Orders by priority, then by obqid, ascending: (2,5), (1,9), (2,3) become (1,9),
			// (2,3), (2,5).
			queue.Sort(
				   (x, y) =>
				   {
					   var tx = x.t;
					   var ty = y.t;
					   if (tx.priority == ty.priority && tx.obqid == ty.obqid)
					   {
						   return 0;
					   }

					   if (tx.priority > ty.priority)
					   {
						   return 1;
					   }

					   if (tx.priority < ty.priority)
					   {
						   return -1;
					   }

					   if (tx.obqid > ty.obqid)
					   {
						   return 1;
					   }

					   return -1;
				   }
				  );

			try
			{
				var clientAnchor = anchorStorage.Load().Client;
				db.RunInTransaction(
							() =>
							{
								while (queue.Count > 0)
								{
									var item = queue[0];
									queue.Remove(item);
									callback(item.subid, item.farmGuid, -1, item.t);
									// When SetLastIfGreater reports false, the exception aborts
									// the whole database transaction, so the anchor save below
									// never runs.
									if (!clientAnchor.SetLastIfGreater(item.t.priority, item.t.obqid))
									{
										throw new Sync.SyncException(
																$"Anchor (last{item.t.priority}={item.t.obqid}) must be greater than the current Anchor (last{item.t.priority}={clientAnchor.Get(item.t.priority)})");
									}
								}

								anchorStorage.SaveClientAnchor(clientAnchor);
							}
						   );
			}
			catch (Exception)
			{
				// Whatever failed, including the callback, the list is cleared before rethrowing,
				// so the items are dropped rather than retried from memory.
				queue.Clear();
				throw;
			}

			return false;
		}

		public bool IsPersistent { get { return false; } }

		public int Fail(int ibqid)
		{
			return 0;
		}

		private class InboundItem
		{
			public Guid subid;
			public Guid farmGuid;
			public Sync.Transaction t;
		}
	}
}
