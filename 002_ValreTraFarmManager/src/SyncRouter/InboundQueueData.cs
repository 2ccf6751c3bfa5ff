/*
 * Describes a row of SyncInboundQueue: the serialized transaction content together with its farm,
 * subscription, originating outbound id and priority. The Id key is marked auto-increment, and
 * each other property maps to its own IBQ_ column.
 */
using System;

namespace ValreTra.FarmManager.SyncRouter
{
	public class InboundQueueData
	{
		public int Id { get; set; }
		public Guid TransactionGuid { get; set; }
		public string Content { get; set; }
		public Guid FarmGuid { get; set; }
		public int OutboundQueueId { get; set; }
		public int Priority { get; set; }
		public Guid SubscriptionId { get; set; }
	}

	public class InboundQueueDataMap : Infrastructure.Data.ClassMap<InboundQueueData>
	{
		public InboundQueueDataMap()
		{
			Table("SyncInboundQueue");
			PrimaryKey(i => i.Id, "IBQ_ID").AutoIncrement();
			Map(i => i.TransactionGuid, "IBQ_TXN_GUID");
			Map(i => i.Content, "IBQ_CONTENT");
			Map(i => i.FarmGuid, "IBQ_FRM_GUID");
			Map(i => i.SubscriptionId, "IBQ_SUB_ID");
			Map(i => i.OutboundQueueId, "IBQ_OBQ_ID");
			Map(i => i.Priority, "IBQ_PRIORITY");
		}
	}
}
