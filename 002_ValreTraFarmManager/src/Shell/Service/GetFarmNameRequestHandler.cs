/*
 * Reads the FarmData row for the user service's current user and returns the farm's name.
 */
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetFarmNameRequestHandler : DatabaseRequestHandler<GetFarmNameRequest, GetFarmNameResponse>
	{
		private readonly IUserService userService;
		public GetFarmNameRequestHandler(IDatabase database, IUserService userService) : base(database)
		{
			this.ReadOnly = true;
			this.userService = userService;
		}

		public override GetFarmNameResponse Handle(GetFarmNameRequest request)
		{
			// userService.User must already be set, since its FarmGuid is the lookup key; a farm
			// with no row yields an empty name rather than null.
			var data = this.Database.Get<FarmData>(this.userService.User.FarmGuid);
			return new GetFarmNameResponse
			{
				Name = data == null ? string.Empty : data.Name
			};
		}
	}
}
