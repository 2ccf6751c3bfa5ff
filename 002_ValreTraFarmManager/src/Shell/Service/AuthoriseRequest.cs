/*
 * Remote request holding the username and password that AuthoriseRequestHandler checks.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
    public class AuthoriseRequest : RemoteRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }    
    }
}
