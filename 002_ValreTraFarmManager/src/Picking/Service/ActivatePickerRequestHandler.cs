/*
 * Marks a picker active in the local database and queues an update change for sync that carries
 * only its key and active flag. A null picker, or one already active, returns an empty response
 * with nothing written or tracked.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Picking.Service
{
		public class ActivatePickerRequestHandler : DatabaseRequestHandler<ActivatePickerRequest, ActivatePickerResponse>
		{
				private readonly IChangeTracker changeTracker;

				public ActivatePickerRequestHandler(IDatabase database, IChangeTracker changeTracker)
						: base(database) 
				{
						this.changeTracker = changeTracker;
				}

				public override ActivatePickerResponse Handle(ActivatePickerRequest request)
				{
						var picker = request.Picker;

						// Returning early stops repeat activations from writing the row or queuing
						// duplicate changes.
						if (picker == null || picker.Active) return new ActivatePickerResponse();

						picker.Active = true;
						Database.Update(picker);

						var change = new Change();
						change.ChangeType = ChangeType.Update;
						change.Priority = ChangePriority.Normal;
						change.TableName = "Picker";
						// The change holds only the key column and the flag, so other edits made
						// to the picker object are not carried by it.
						change.Changes["PKR_GUID"] = picker.Guid;
						change.Changes["PKR_ACTIVE"] = picker.Active;
						changeTracker.Track(change);

						return new ActivatePickerResponse();
				}
		}

}
