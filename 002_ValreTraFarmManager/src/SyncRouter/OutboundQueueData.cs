/*
 * Describes a row of SyncOutboundQueue holding one serialized transaction for a farm at a
 * priority. FarmGuid and Priority are indexed because the outbound queue filters and orders by
 * them.
 */
using System;

namespace ValreTra.FarmManager.SyncRouter
{
	public class OutboundQueueData
	{
		public int Id { get; set; }
		public Guid FarmGuid { get; set; }
		public int Priority { get; set; }
		public string Content { get; set; }
	}

	public class OutboundQueueDataMap : Infrastructure.Data.ClassMap<OutboundQueueData>
	{
		public OutboundQueueDataMap()
		{
			Table("SyncOutboundQueue");

			PrimaryKey(o => o.Id, "OBQ_ID").AutoIncrement();
			Map(o => o.FarmGuid, "OBQ_FRM_GUID")
				.Indexed();
			Map(o => o.Priority, "OBQ_PRIORITY")
				.Indexed();
			Map(o => o.Content, "OBQ_CONTENT");
		}
	}
}
