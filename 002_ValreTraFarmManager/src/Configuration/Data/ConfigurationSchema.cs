/*
 * Registers the class maps for the configuration tables, yielding the work type, break and bonus
 * maps in turn to the schema base.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Data
{
	class ConfigurationSchema : DbSchema
	{
		protected override IEnumerable<IClassMap>
			InternalGetClassMaps()
		{
			yield return new WorkTypeTypeDataMap();
			yield return new WorkTypeBreakDataMap();
			yield return new WorkTypeBonusDataMap();
		}
	}
}
