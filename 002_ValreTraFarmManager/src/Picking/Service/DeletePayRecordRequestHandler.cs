/*
 * Soft-deletes a pay record: it loads the record by GUID, sets its deleted flag, updates the row,
 * queues a low-priority update change and publishes a deletion event on a background task. A
 * missing or already deleted record is left alone and still gets an empty response.
 */
using System;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using System.Threading.Tasks;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Picking.Service
{
		public class DeletePayRecordRequestHandler : DatabaseRequestHandler<DeletePayRecordRequest, DeletePayRecordResponse>
		{
				private readonly IChangeTracker tracker;
				private readonly IEventAggregator aggregator;

				public DeletePayRecordRequestHandler(IDatabase database, IChangeTracker tracker, IEventAggregator aggregator)
						: base(database) 
				{
						this.tracker = tracker;
						this.aggregator = aggregator;
				}

				public override DeletePayRecordResponse Handle(DeletePayRecordRequest request)
				{
						var record = Database.Get<PayRecordData>(request.RecordGuid);
						
						// The deleted check keeps repeated calls from tracking the change or
						// publishing the event twice.
						if (record != null && !record.IsDeleted)
						{
								record.IsDeleted = true;
								Database.Update(record);
								
								var change = new Change();
								change.ChangeType = ChangeType.Update;
								change.Priority = ChangePriority.Low;
								change.TableName = "PayRecord";
								change.Changes.Add("PPR_GUID", record.Guid);
								change.Changes.Add("PPR_DELETED", true);

								tracker.Track(change);

								// The event is published on a thread-pool task, so Handle can
								// return before any subscriber runs.
								Task.Factory.StartNew(() =>
								{
										aggregator.Publish(new PayRecordDeleted() { Guid = request.RecordGuid });
								});
						}

						return new DeletePayRecordResponse();
				}
		}
}
