/*
 * Adds a house and queues it for sync. Handle assigns a new Guid, the current user's farm and
 * Active "Y" directly on the request's House object. It then inserts that object, tracks an insert
 * change with normal priority, and clears the cached House entry.
 */
using System;

using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
	public class AddHouseRequestHandler : DatabaseRequestHandler<AddHouseRequest, AddHouseResponse>
	{
        private readonly IChangeTracker changeTracker;
        private readonly IUserService userService;
        private readonly ICache cache;

        public AddHouseRequestHandler(IDatabase database, IChangeTracker changeTracker, IUserService userService, ICache cache) : base(database)
        {
            ReadOnly = false;

            this.changeTracker = changeTracker;
            this.userService = userService;
            this.cache = cache;
        }

		public override AddHouseResponse Handle(AddHouseRequest request)
		{
            // The caller's House instance is changed in place, so after the call it holds the new
            // Guid, farm and active flag.
            request.House.Guid = Guid.NewGuid();
            request.House.FarmGuid = userService.User.FarmGuid;
            request.House.Active = "Y";

			Database.Insert(request.House);

            var change = new Change();
            change.TableName = "House";
            change.ChangeType = ChangeType.Insert;
            change.Priority = ChangePriority.Normal;
            change.Changes["HSE_GUID"] = request.House.Guid;
            change.Changes["HSE_FRM_GUID"] = request.House.FarmGuid;
            change.Changes["HSE_NAME"] = request.House.Name;
            change.Changes["HSE_AREA"] = request.House.Area;
            change.Changes["HSE_ACTIVE"] = request.House.Active;
            changeTracker.Track(change);

            // The cache is cleared only after the insert and tracking succeed. If either throws,
            // the old entry stays.
            cache.Remove("House");

			return new AddHouseResponse();
		}
	}
}
