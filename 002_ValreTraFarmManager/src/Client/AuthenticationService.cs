/*
 * A front for authentication. It delegates to an offline-capable provider and records a successful
 * login in the shared IMobileServer and IDeviceInfo. Authenticate must succeed once before
 * Reauthenticate can run, because Reauthenticate replays the stored device identity, farm Guid and
 * credentials.
 */
using System;
using ValreTra.FarmManager.Core.Security;
using ValreTra.FarmManager.Device;

namespace ValreTra.FarmManager.Client
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IMobileServer server;
        private readonly IAuthenticationProvider provider;
        private readonly IDeviceInfo device;

        public AuthenticationService(IMobileServer server, IOfflineAuthenticationService provider, IDeviceInfo device)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            this.server = server;
            this.provider = provider;
            this.device = device;
        }

        #region IAuthenticationService implementation

        public AuthenticationResponse Authenticate(Guid deviceGuid, Guid farmGuid, string username, string password)
        {
            var response = provider.Authenticate(deviceGuid, farmGuid, username, password);
            // Only an Authorised result updates shared state. Unauthorised or NotAvailable leave
            // the previous credentials, farm and device identity in place.
            if (response.Status == AuthenticationStatus.Authorised)
            {
                device.UniqueIdentity = deviceGuid;
                server.SetCredentials(username, password);
                server.SetFarmGuid(farmGuid);
            }

            return response;
        }

        public bool Register(string username, string password, RegisterRequest request)
        {
            return provider.Register(username, password, request);
        }

        public AuthenticationResponse Reauthenticate()
        {
            if (server.Credentials == null)
            {
                throw new AuthenticationException("You must have authenticated at least once");
            }
            // Reauthenticate writes nothing back to shared state, even when the result is
            // Authorised.
            var request = device.UniqueIdentity;
            return provider.Authenticate(request, server.FarmGuid, server.Credentials.UserName, server.Credentials.Password);
        }

        public AuthorisationResponse Authorise(string username, string password)
        {
            var result = provider.Authorise(username, password);

            Guid temp;
            // A missing or unparseable FarmGuid downgrades any status to Unauthorised, so a
            // NotAvailable result arriving here also becomes Unauthorised.
            if (string.IsNullOrWhiteSpace(result.FarmGuid) || !Guid.TryParse(result.FarmGuid, out temp))
            {
                result.Status = AuthenticationStatus.Unauthorised;
            }
            return result;
        }

        #endregion
    }

}
