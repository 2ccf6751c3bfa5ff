/*
 * Response holding the LoginResult returned by the user service's Login.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Common.Service;

namespace ValreTra.FarmManager.Shell.Service
{
    public class AuthenticateResponse : Response
    {
		public LoginResult Status { get; set; }
	}
}
