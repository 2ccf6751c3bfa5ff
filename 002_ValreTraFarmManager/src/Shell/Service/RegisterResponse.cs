/*
 * Reports only whether registration succeeded, as returned by the authentication service.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
	public class RegisterResponse : Response
	{
        public bool Success
        {
            get;
            set;
        }
	}
}
