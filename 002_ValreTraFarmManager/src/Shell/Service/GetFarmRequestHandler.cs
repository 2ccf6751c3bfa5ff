/*
 * Loads the logged-in user's farm record and rewrites legacy currency codes in the database when
 * it finds them. "E" becomes "EUR", and "S" or "STG" become "GBP", compared case-insensitively.
 * Only those cases trigger Database.Update.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;


namespace ValreTra.FarmManager.Shell.Service
{
	public class GetFarmRequestHandler : DatabaseRequestHandler<GetFarmRequest, GetFarmResponse>
	{
		readonly IUserService userService;

		public GetFarmRequestHandler(IDatabase database, IUserService userService)
			: base(database)
		{
			// Marked writable because Handle may update the farm row while reading it.
			ReadOnly = false;
			this.userService = userService;
		}

		public override GetFarmResponse Handle(GetFarmRequest request)
		{
			// Requires a logged-in user, since the key is userService.User.FarmGuid.
			var farm = Database.Get<FarmData>(userService.User.FarmGuid);
			if (farm != null)
			{
				if (string.Equals("E", farm.Currency, StringComparison.OrdinalIgnoreCase))
				{
					farm.Currency = "EUR";
					Database.Update(farm);
				}
				else if (string.Equals("S", farm.Currency, StringComparison.OrdinalIgnoreCase) || string.Equals("STG", farm.Currency, StringComparison.OrdinalIgnoreCase))
				{
					farm.Currency = "GBP";
					Database.Update(farm);
				}
			}
			// Farm is null when no row matches the user's FarmGuid.
			return new GetFarmResponse { Farm = farm };
		}
	}
}
