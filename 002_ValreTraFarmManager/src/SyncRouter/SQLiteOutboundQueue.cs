/*
 * Stores locally made transactions in SyncOutboundQueue and reads them back for sending.
 * SaveTransaction serializes a transaction under the signed-in user's farm. LoadTransactions
 * returns the rows past the anchor for each priority, and PurgeTransactions deletes rows below it.
 * Positions are tracked per priority, so each of the three priorities is compared with its own
 * anchor value.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.SyncRouter
{
	public class SQLiteOutboundQueue : SQLiteQueue, Sync.Storage.IOutboundQueue
	{
		private readonly Common.Service.IUserService userService;

		public SQLiteOutboundQueue(Infrastructure.Data.IDatabase database, ISyncSerializer serializer, Common.Service.IUserService userService)
			: base(database, serializer)
		{
			this.userService = userService;
		}

		public List<Sync.Transaction> LoadTransactions(Sync.Subscription subscription, Sync.Anchor anchor,
			Func<Sync.Transaction, bool, IncludeTransaction> shouldIncludeTransaction, int maxDataLength = -1)

		{
			if (subscription == null)
			{
				throw new ArgumentNullException(nameof(subscription));
			}

			if (anchor == null)
			{
				throw new ArgumentNullException(nameof(anchor));
			}

			if (shouldIncludeTransaction == null)
			{
				throw new ArgumentNullException(nameof(shouldIncludeTransaction));
			}

			List<OutboundQueueData> outboundItems = null;

			database.RunInTransaction(
									  () =>
									  {
										  // Rows come out ordered by priority and then by id, at
										  // most 21 of them. With anchor (10, 0, 4), priority 1
										  // rows start at id 11 and priority 3 rows at id 5.
										  outboundItems = database.Query<OutboundQueueData>(
																						 "SELECT * FROM SyncOutboundQueue WHERE (OBQ_FRM_GUID= ?) AND ((OBQ_PRIORITY = 1 AND OBQ_ID>?) OR (OBQ_PRIORITY = 2 AND OBQ_ID>?) OR (OBQ_PRIORITY = 3 AND OBQ_ID>?)) ORDER BY OBQ_PRIORITY ASC, OBQ_ID ASC LIMIT 21"
																						 , subscription.FarmGuid, anchor.last1, anchor.last2, anchor.last3

																						);
									  }
									 );

			var transactions = new List<Transaction>();

			foreach (OutboundQueueData item in outboundItems)
			{
				Transaction t = serializer.Deserialize<Transaction>(item.Content);
				// Id and priority come from the row, not from the stored content, so the anchor
				// logic sees the queue's own ordering.
				t.obqid = item.Id;
				t.priority = item.Priority;
				IncludeTransaction include = shouldIncludeTransaction(t, false);

				// The callback decides for each transaction: Full stops the scan without adding
				// the current one, No skips it, and any other answer keeps it.
				if (include == IncludeTransaction.Full)
				{
					break;
				}

				if (include != IncludeTransaction.No)
				{
					transactions.Add(t);
				}

			}

			return transactions;
		}

		public int SaveTransaction(Transaction transaction)
		{

			TransactionValidator.Validate(transaction);
			OutboundQueueData cd = new OutboundQueueData();
			// The purge deletes by farm, so each change is queued under the signed-in farm.
			cd.FarmGuid = userService.User.FarmGuid;
			cd.Priority = transaction.priority;
			// An empty txnguid is filled with a fresh Guid before serializing, so the stored
			// content carries one.
			if (String.IsNullOrEmpty(transaction.txnguid))
			{
				transaction.txnguid = Guid.NewGuid().ToString();
			}

			cd.Content = serializer.Serialize(transaction);
			database.Insert(cd);
			// The id is read after Insert, and it is the value that the outbound anchors are
			// compared with.
			return cd.Id;
		}

		public void SaveTransaction(Guid subid, Guid farmid, Transaction transaction)
		{
			throw new NotSupportedException();
		}

		public void PurgeTransactions(Subscription subscription, Anchor anchor)
		{
			if (anchor == null)
			{
				throw new ArgumentNullException(nameof(anchor));
			}

			if (subscription == null)
			{
				throw new ArgumentNullException(nameof(subscription));
			}

			// Deletes are strict: with last1 = 10, priority 1 rows below 10 are removed and row 10
			// stays. LoadTransactions starts after 10, so that row is neither sent again nor
			// removed here.
			database.Execute("DELETE FROM SyncOutboundQueue WHERE (OBQ_FRM_GUID= ?) AND " +
				" ((OBQ_ID<? AND OBQ_PRIORITY = 1) OR " +
				"(OBQ_ID<? AND OBQ_PRIORITY = 2) OR " +
				"(OBQ_ID<? AND OBQ_PRIORITY = 3))", subscription.FarmGuid, anchor.last1, anchor.last2, anchor.last3);

		}
	}
}
