/*
 * Serves as the shared base for SQLite-backed queues, holding the database and the serializer that
 * derived queues use for their reads and writes. Both are required, and a null for either throws
 * at construction.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.SyncRouter
{
	public class SQLiteQueue
	{
		protected readonly IDatabase database;
		protected readonly ISyncSerializer serializer;

		public SQLiteQueue(IDatabase database, ISyncSerializer serializer)
		{
			if (database == null)
			{
				throw new ArgumentNullException(nameof(database));
			}

			if (serializer == null)
			{
				throw new ArgumentNullException(nameof(serializer));
			}

			this.database = database;
			this.serializer = serializer;
		}
	}
}
