/*
 * Holds the outcome of a login request as a LoginResult value.
 */
namespace ValreTra.FarmManager.Common.Service
{
    public class LoginResponse
    {
        public LoginResult Result { get; set; }
    }
}
