/*
 * Carries no data; returned once the forecast message has been added.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
	public class SubmitForecastResponse : Response
	{
	}
}
