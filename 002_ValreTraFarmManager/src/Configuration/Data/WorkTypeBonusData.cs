/*
 * Holds one stored work type bonus row and maps each property to its column in the WorkTypeBonus
 * table, keyed by the bonus Guid.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Data
{
	public class WorkTypeBonusData
	{
		public Guid Guid { get; set; }

		public Guid WorkTypeGuid { get; set; }

		public string Description { get; set; }

		public WorkTypeBonusType Type { get; set; }

		/// <summary>
		/// Type-specific settings as JSON text; WorkTypeBonusBuilder parses and writes it according
		/// to Type.
		/// </summary>
		public string Value { get; set; }

		public bool Statutory { get; set; }
	}

	public class WorkTypeBonusDataMap : ClassMap<WorkTypeBonusData>
	{
		public WorkTypeBonusDataMap()
		{
			Table("WorkTypeBonus");
			PrimaryKey(b => b.Guid, "WTB_GUID");
			Map(b => b.WorkTypeGuid, "WTB_WKT_GUID");
			Map(b => b.Description, "WTB_DESCRIPTION");
			Map(b => b.Type, "WTB_TYPE");
			Map(b => b.Value, "WTB_VALUE");
			Map(b => b.Statutory, "WTB_STATUTORY");
		}
	}
}
