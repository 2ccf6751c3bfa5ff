/*
 * Deactivates a picker: it clears the active flag, stamps the end date with the current local
 * time, updates the row and queues an update change with the key, flag and end date. A null or
 * already inactive picker returns an empty response with nothing changed.
 */
using System;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Picking.Service
{
		public class DeactivatePickerRequestHandler : DatabaseRequestHandler<DeactivatePickerRequest, DeactivatePickerResponse>
		{
				private readonly IChangeTracker changeTracker;

				public DeactivatePickerRequestHandler(IDatabase database, IChangeTracker changeTracker)
						: base(database) 
				{
						// The handler writes data, so it is not read-only.
						ReadOnly = false;
						this.changeTracker = changeTracker;
				}

				public override DeactivatePickerResponse Handle(DeactivatePickerRequest request)
				{
						var picker = request.Picker;

						// Without this guard, a second deactivation would overwrite the first end
						// date.
						if (picker == null || !picker.Active) return new DeactivatePickerResponse();

						picker.Active = false;
						picker.EndDate = DateTime.Now;
						Database.Update(picker);

						var change = new Change();
						change.ChangeType = ChangeType.Update;
						change.Priority = ChangePriority.Normal;
						change.TableName = "Picker";
						change.Changes["PKR_GUID"] = picker.Guid;
						change.Changes["PKR_ACTIVE"] = picker.Active;
						change.Changes["PKR_END_DATE"] = picker.EndDate;
						changeTracker.Track(change);

						return new DeactivatePickerResponse();
				}
		}

}
