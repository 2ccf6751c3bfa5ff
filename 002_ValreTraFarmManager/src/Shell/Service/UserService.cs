/*
 * Holds the current user, which is null until a login succeeds. Login asks the authentication
 * service to check the credentials. Only on an Authorised status does it create a User from a
 * NetworkCredential and the farm Guid. A failed login leaves any earlier User in place. The status
 * is then mapped to a LoginResult for the caller.
 */
namespace ValreTra.FarmManager.Shell.Service
{
    using System;

    using ValreTra.FarmManager.Client;
    using ValreTra.FarmManager.Common.Service;
    using ValreTra.FarmManager.Json;

	internal class UserService : IUserService
	{
        private readonly IAuthenticationService authService;

        public UserService(IAuthenticationService authService)
		{
            this.authService = authService;
		    this.User = null;
		}

		public IUser User { get; private set; }

        public LoginResponse Login(Guid deviceGuid, Guid farmGuid, string username, string password)
        {
            var authResponse = this.authService.Authenticate(deviceGuid, farmGuid, username, password);
            if (authResponse.Status == AuthenticationStatus.Authorised)
            {
                this.User = new User(new System.Net.NetworkCredential(username, password), farmGuid);
            }
            return new LoginResponse { Result = GetResult(authResponse.Status) };
        }

        static LoginResult GetResult(AuthenticationStatus status)
        {
            switch (status)
            {
                case AuthenticationStatus.Authorised:
                    return LoginResult.OK;
                case AuthenticationStatus.NotAvailable:
                    return LoginResult.Unavailable;
                // Every status other than Authorised and NotAvailable maps to Failed.
                default:
                    return LoginResult.Failed;
            }
        }
	}
}
