/*
 * Queues a message only as a tracked sync insert into MessageQueue; no local database write is
 * made. The content is serialized to JSON and recorded with its short type name, a new Guid, the
 * user's farm, status "N" and DateTime.MinValue as the created date.
 */
using System;

using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Integration.Service
{
	public class AddMessageRequestHandler : RequestHandler<AddMessageRequest, AddMessageResponse>
	{
		private readonly IChangeTracker tracker;
		private readonly IUserService userService;

		public AddMessageRequestHandler(IChangeTracker tracker, IUserService userService)
		{
			this.tracker = tracker;
			this.userService = userService;
		}

		public override AddMessageResponse Handle(AddMessageRequest request)
		{
			var change = new Change();
			change.ChangeType = ChangeType.Insert;
			change.Priority = ChangePriority.Low;
			change.TableName = "MessageQueue";
			change.Changes["MQU_GUID"] = Guid.NewGuid();
			change.Changes["MQU_FRM_GUID"] = userService.User.FarmGuid;
			change.Changes["MQU_QUEUE"] = request.Queue;
			change.Changes["MQU_DATE"] = request.Date;
			// Name gives the class name without its namespace.
			change.Changes["MQU_MESSAGE_TYPE"] = request.Content.GetType().Name;
			change.Changes["MQU_MESSAGE_CONTENT"] = JsonSerialization.Serialize(request.Content);
			change.Changes["MQU_STATUS"] = "N";
			change.Changes["MQU_CREATED_DATE"] = DateTime.MinValue;
			tracker.Track(change);

			return new AddMessageResponse();
		}
	}
}
