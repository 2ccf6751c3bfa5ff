/*
 * A class with no state. Its one constructor takes no arguments and does nothing.
 */
namespace ValreTra.FarmManager.Client
{
	public class RegistrationCompleted
	{
		public RegistrationCompleted()
		{
		}
	}
}
