/*
 * Forwards a device registration to the authentication service. It converts the service-layer
 * request into the client RegisterRequest and returns a RegisterResponse whose Success is the
 * service's boolean result.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Entites;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Shell.Service
{
	public class RegisterRequestHandler : RequestHandler<RegisterRequest, RegisterResponse>
	{
        private readonly IAuthenticationService authenticationService;

		public RegisterRequestHandler(IAuthenticationService authenticationService)
		{
            this.authenticationService = authenticationService;
		}

        public override RegisterResponse Handle(RegisterRequest request)
		{
            // Guid.ToString() gives the default hyphenated form, for example 8 hex digits, a
            // hyphen, 4 hex digits, and so on. The username and password are not in this object;
            // they are passed as separate arguments.
            var authRequest = new ValreTra.FarmManager.Client.RegisterRequest
            {
                DeviceGuid = request.DeviceGuid.ToString(), 
                DeviceName = request.DeviceName,
                DevicePin = request.DevicePin,
                FarmGuid = request.FarmGuid.ToString()
            };

			var response = this.authenticationService.Register(request.Username, request.Password, authRequest);
		    return new RegisterResponse
		    {
                Success = response
		    };
        }
	}
}
