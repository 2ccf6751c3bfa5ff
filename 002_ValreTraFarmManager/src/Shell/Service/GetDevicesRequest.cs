/*
 * Parameterless request asking for every device record, ordered by name.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetDevicesRequest : Request
	{
		public GetDevicesRequest() { }
	}
}
