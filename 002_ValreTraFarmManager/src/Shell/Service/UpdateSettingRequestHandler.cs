/*
 * Inserts or updates the Setting row for a key and records each real change with the change
 * tracker. An update whose value equals the stored one returns at once, with no database write and
 * no tracked change. Updates track only the row Guid and the new value. Inserts create a new Guid
 * under the logged-in user's farm and track every column.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Shell.Service
{
	public class UpdateSettingRequestHandler : DatabaseRequestHandler<UpdateSettingRequest, UpdateSettingResponse>
	{
		readonly IChangeTracker tracker;
		readonly IUserService userService;

		public UpdateSettingRequestHandler(IDatabase database, IChangeTracker tracker, IUserService userService)
			: base(database)
		{
			this.tracker = tracker;
			this.userService = userService;
			ReadOnly = false;
		}

		public override UpdateSettingResponse Handle(UpdateSettingRequest request)
		{
			SettingData setting = Database.Query<SettingData>("SELECT * FROM Setting WHERE SET_KEY=?", request.Key).FirstOrDefault();
			if (setting != null)
			{
				// string.Compare treats two nulls as equal, so setting a null value over a null
				// value is also a no-op.
				if (string.Compare(request.Value, setting.Value) == 0)
				{
					return new UpdateSettingResponse();
				}

				setting.Value = request.Value;
				Database.Update(setting);

				var change = new Change();
				change.TableName = "Setting";
				change.ChangeType = ChangeType.Update;

				change.Priority = ChangePriority.Normal;
				// SET_GUID identifies the row, and SET_VALUE is the only changed column recorded.
				change.Changes["SET_GUID"] = setting.Guid;
				change.Changes["SET_VALUE"] = setting.Value;
				tracker.Track(change);
			}
			else
			{
				setting = new SettingData();
				setting.Guid = Guid.NewGuid();
				// Requires a logged-in user, since the new row is tied to that user's farm.
				setting.FarmGuid = userService.User.FarmGuid;
				setting.Name = request.Key;
				setting.Value = request.Value;
				Database.Insert(setting);

				var change = new Change();
				change.TableName = "Setting";
				change.ChangeType = ChangeType.Insert;
				change.Priority = ChangePriority.Normal;
				change.Changes["SET_GUID"] = setting.Guid;
				change.Changes["SET_FRM_GUID"] = setting.FarmGuid;
				change.Changes["SET_KEY"] = setting.Name;
				change.Changes["SET_VALUE"] = setting.Value;
				tracker.Track(change);
			}

			return new UpdateSettingResponse();
		}
	}
}
