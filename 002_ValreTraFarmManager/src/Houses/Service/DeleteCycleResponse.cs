/*
 * Empty response; deleting a cycle returns no data.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
	public class DeleteCycleResponse : Response
	{
	}
}
