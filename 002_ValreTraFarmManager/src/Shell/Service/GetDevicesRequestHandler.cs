/*
 * Answers a GetDevicesRequest with all DEVICE rows read as DeviceData, sorted by DEV_NAME.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetDevicesRequestHandler : DatabaseRequestHandler<GetDevicesRequest, GetDevicesResponse>
	{
		public GetDevicesRequestHandler(IDatabase db) : base(db)
		{
			// The handler only runs a SELECT, so it marks itself ReadOnly.
			this.ReadOnly = true;
		}

		public override GetDevicesResponse Handle(GetDevicesRequest request)
		{
			return new GetDevicesResponse(this.Database.Query<DeviceData>("SELECT * FROM DEVICE ORDER BY DEV_NAME"));
		}
	}
}
