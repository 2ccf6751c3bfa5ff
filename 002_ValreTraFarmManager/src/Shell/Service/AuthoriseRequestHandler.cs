/*
 * Checks credentials with the authentication service and reduces its reply to a success flag and a
 * parsed farm Guid.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Client;

namespace ValreTra.FarmManager.Shell.Service
{
    public class AuthoriseRequestHandler : RequestHandler<AuthoriseRequest, AuthoriseResponse>
    {
        private readonly IAuthenticationService authenticationService;
		public AuthoriseRequestHandler(IAuthenticationService authenticationService)
		{
			this.authenticationService = authenticationService;
		}

		public override AuthoriseResponse Handle(AuthoriseRequest request)
        {
			var farmResponse = authenticationService.Authorise(request.Username, request.Password);
			
			var farmGuid = Guid.Empty;

			// Success is assigned before FarmGuid, so TryParse has already run when farmGuid is
			// read. A status other than Authorised makes && skip TryParse, and a failed parse
			// writes Guid.Empty, so a false Success always comes with Guid.Empty.
			return new AuthoriseResponse
			{
				Success = farmResponse.Status == AuthenticationStatus.Authorised && Guid.TryParse(farmResponse.FarmGuid, out farmGuid),
				FarmGuid = farmGuid,
			};
		}
    }
}
