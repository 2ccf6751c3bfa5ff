/*
 * Lists the class maps that make up the shell schema. Each map is yielded lazily in a fixed order,
 * and a new instance of every map is created each time the sequence is enumerated.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using System.Collections.Generic;
using ValreTra.FarmManager.SyncRouter;

namespace ValreTra.FarmManager.Shell.Data
{
    internal class ShellSchema : DbSchema
    {
        protected override IEnumerable<IClassMap> InternalGetClassMaps()
        {
            yield return new FarmDataMap();
            yield return new DeviceDataMap();

            yield return new OutboundQueueDataMap();
            yield return new AnchorDataMap();
            yield return new SubscriptionDataMap();

            yield return new SettingDataMap();
            yield return new DevicePermissionDataMap();
        }
    }
}
