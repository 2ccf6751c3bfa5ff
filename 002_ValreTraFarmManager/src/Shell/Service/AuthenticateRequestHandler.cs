/*
 * Passes the request's device Guid, farm Guid, username and password to the user service's Login
 * and returns its Result as the response Status.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Common.Service;

namespace ValreTra.FarmManager.Shell.Service
{
    public class AuthenticateRequestHandler : RequestHandler<AuthenticateRequest, AuthenticateResponse>
    {
        private readonly IUserService authenticationService;
		public AuthenticateRequestHandler(IUserService authenticationService)
		{
			this.authenticationService = authenticationService;
		}

		public override AuthenticateResponse Handle(AuthenticateRequest request)
        {
			// No checks are made here, so null or empty request fields reach Login unchanged.
			var response = authenticationService.Login(request.DeviceGuid, request.FarmGuid, request.Username, request.Password);
			return new AuthenticateResponse { Status = response.Result };
		}
    }
}
