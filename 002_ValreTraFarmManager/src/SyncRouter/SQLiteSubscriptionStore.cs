/*
 * Returns the sync subscription for a farm, creating it on first use. The lookup and the insert of
 * a new subscription with a fresh Guid id run in one transaction. The mapping keys
 * SyncSubscription by farm Guid, so a farm keeps the same subscription id across calls.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using Subscription = ValreTra.FarmManager.Sync.Subscription;

namespace ValreTra.FarmManager.SyncRouter
{
	public class SQLiteSubscriptionStore : ISubscriptionStore
	{
		private IDatabase database;
		private readonly Device.IDeviceInfo deviceInfo;

		public SQLiteSubscriptionStore(IDatabase database, Device.IDeviceInfo deviceInfo)
		{
			if (database == null)
			{
				throw new ArgumentNullException(nameof(database));
			}

			if (deviceInfo == null)
			{
				throw new ArgumentNullException(nameof(deviceInfo));
			}
			this.database = database;
			this.deviceInfo = deviceInfo;
		}

		public Subscription Get(Guid farmGuid)
		{
			Subscription sub = null;

			database.RunInTransaction(
									  () =>
									  {
										  // An existing row returns at once; only a farm with no
										  // row gets a generated id.
										  sub = database.Query<Subscription>("SELECT * FROM SyncSubscription WHERE SUB_FRM_GUID = ?", farmGuid).FirstOrDefault();
										  if (sub != null)
										  {
											  return;
										  }

										  sub = new Subscription() { FarmGuid = farmGuid, Id = GenerateSubscriptionID() };
										  database.Insert(sub);

									  }
									 );

			return sub;
		}

		private static Guid GenerateSubscriptionID()
		{
			return Guid.NewGuid();
		}
	}



	public class SubscriptionDataMap : Infrastructure.Data.ClassMap<Subscription>
	{
		public SubscriptionDataMap()
		{
			Table("SyncSubscription");
			PrimaryKey(s => s.FarmGuid, "SUB_FRM_GUID");
			Map(s => s.Id, "SUB_ID");
		}
	}
}
