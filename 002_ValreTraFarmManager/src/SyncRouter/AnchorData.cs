/*
 * Holds one row of SyncAnchor per anchor type, keyed by that type, with the three priority
 * positions P1 to P3 each mapped to its own column.
 */
namespace ValreTra.FarmManager.SyncRouter
{
	public class AnchorData
	{
		public AnchorType AnchorType { get; set; }
		public int P1Anchor { get; set; }
		public int P2Anchor { get; set; }
		public int P3Anchor { get; set; }
	}

	public class AnchorDataMap : Infrastructure.Data.ClassMap<AnchorData>
	{
		public AnchorDataMap()
		{
			Table("SyncAnchor");
			PrimaryKey(a => a.AnchorType, "ANC_TYPE");
			Map(a => a.P1Anchor, "ANC_P1");
			Map(a => a.P2Anchor, "ANC_P2");
			Map(a => a.P3Anchor, "ANC_P3");
		}
	}
}
