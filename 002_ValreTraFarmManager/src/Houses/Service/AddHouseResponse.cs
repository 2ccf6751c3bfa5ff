/*
 * Empty response; adding a house returns no data.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
	public class AddHouseResponse : Response
	{
	}
}
