/*
 * Empty response; adding a message returns no data.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Integration.Service
{
	public class AddMessageResponse : Response
	{
	}
}
