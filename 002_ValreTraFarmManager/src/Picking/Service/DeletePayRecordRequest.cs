/*
 * Names the pay record to delete by GUID, asks for upward sync, and declares the empty response
 * that the delete handler returns.
 */
using System;
using System.Xml.Serialization;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
		public class DeletePayRecordRequest : Request
		{
				public Guid RecordGuid { get; set; }

				public override SyncDirection? SyncDirection
				{
						get
						{
								return Sync.SyncDirection.Up;
						}
				}
		}

		public class DeletePayRecordResponse : Response
		{
		}
}
