/*
 * A class with no fields or properties. It is created with an empty constructor only.
 */
namespace ValreTra.FarmManager.Client
{
	public class RegistrationCleared
	{
		public RegistrationCleared()
		{
		}
	}
}
