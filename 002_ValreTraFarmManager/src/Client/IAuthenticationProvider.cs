using System;

namespace ValreTra.FarmManager.Client
{
	/// <summary>
    /// Central authentication provider for all transports. If possible it should track authorisation status and be able to provide headers for each transport that requires them.
	/// </summary>
    public interface IAuthenticationProvider
    {
        AuthorisationResponse Authorise(string username, string password);
		AuthenticationResponse Authenticate(Guid deviceGuid, Guid farmGuid, string username, string password);
		bool Register(string username, string password, RegisterRequest request);
    }

    /// <summary>
    /// Adds Reauthenticate, which takes no arguments and so relies on state the service holds.
    /// </summary>
    public interface IAuthenticationService : IAuthenticationProvider
    {
        AuthenticationResponse Reauthenticate();
    }

    /// <summary>
    /// The provider that asks the server.
    /// </summary>
    public interface IOnlineAuthenticationService : IAuthenticationProvider
    {
    }

    /// <summary>
    /// The provider that falls back on the credentials cached on this device.
    /// </summary>
    public interface IOfflineAuthenticationService : IAuthenticationProvider
    {
    }
}
