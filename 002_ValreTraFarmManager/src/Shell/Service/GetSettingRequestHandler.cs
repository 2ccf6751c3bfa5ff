/*
 * Reads one setting value by key without writing, so the handler is marked ReadOnly.
 */
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetSettingRequestHandler : DatabaseRequestHandler<GetSettingRequest, GetSettingResponse>
	{
		public GetSettingRequestHandler(IDatabase database)
			: base(database)
		{
			ReadOnly = true;
		}

		public override GetSettingResponse Handle(GetSettingRequest request)
		{
			// The query filters by key only. If several rows share the key, the first returned is
			// used; if none match, Value is null.
			var setting = Database.Query<SettingData>("SELECT * FROM Setting WHERE SET_KEY=? ", request.Key).FirstOrDefault();

			return new GetSettingResponse
			{
				Value = setting?.Value
			};
		}
	}
}
