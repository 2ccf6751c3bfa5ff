/*
 * Persists the client and server sync anchors as rows of SyncAnchor. Load reads all rows in one
 * transaction and inserts a zeroed row for any missing type. That way later saves, which update
 * the row keyed by type, have a row to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.Data;
using Anchor = ValreTra.FarmManager.Sync.Anchor;

namespace ValreTra.FarmManager.SyncRouter
{
	public class SQLiteAnchorStorage : Sync.Storage.IAnchorStorage
	{
		private readonly IDatabase database;
		public SQLiteAnchorStorage(IDatabase database)
		{
			if (database == null)
			{
				throw new ArgumentNullException(nameof(database));
			}

			this.database = database;
		}

		public Sync.Anchors Load()
		{
			Anchor serverAnchor = null, clientAnchor = null;
			database.RunInTransaction(
									  () =>
									  {
										  List<AnchorData> anchors = database.Query<AnchorData>("SELECT * FROM SyncAnchor");
										  clientAnchor = GetAnchor(anchors, AnchorType.Client);
										  serverAnchor = GetAnchor(anchors, AnchorType.Server);
									  }
									 );

			// Anchors takes the server anchor first and the client anchor second, the reverse of
			// the order they are read above.
			return new Sync.Anchors(serverAnchor, clientAnchor);
		}

		private Anchor GetAnchor(List<AnchorData> anchors, AnchorType anchorType)
		{
			var anchor = anchors.FirstOrDefault(a => a.AnchorType == anchorType);
			if (anchor == null)
			{
				anchor = new AnchorData() { AnchorType = anchorType };
				database.Insert(anchor);
			}

			// Only the three positions are copied; the anchor type stays with the row.
			return new Anchor() { last1 = anchor.P1Anchor, last2 = anchor.P2Anchor, last3 = anchor.P3Anchor };
		}

		public void SaveClientAnchor(Anchor anchor)
		{
			SaveAnchor(AnchorType.Client, anchor);
		}

		public void SaveServerAnchor(Anchor anchor)
		{
			SaveAnchor(AnchorType.Server, anchor);
		}

		/// <summary>
		/// Writes all three positions over the row for the given type. It expects Load to have run
		/// once so that the row exists.
		/// </summary>
		private  void SaveAnchor(AnchorType type, Anchor anchor)
		{
			var a = new AnchorData() { AnchorType = type, P1Anchor = anchor.last1, P2Anchor = anchor.last2, P3Anchor = anchor.last3 };
			database.Update(a);
		}
	}


}
