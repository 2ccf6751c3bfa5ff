/*
 * Talks to the server's "auth" service over HTTP, blocking on each call and mapping every outcome
 * to a status instead of throwing. Authenticate posts the farm and device Guids with the caller's
 * credentials. It keeps its HttpClient between calls while those credentials stay the same, and
 * copies a changed device PIN into the saved registration. Register and Authorise build a client
 * per call. A 401 gives Unauthorised; transport errors, timeouts and unexpected statuses give
 * NotAvailable. The offline service treats NotAvailable as the cue to use its cache.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.Client
{
    public class OnlineAuthenticationService : MobileService, IOnlineAuthenticationService
    {
        private readonly IRegistrationService registrationService;
        /// <summary>
        /// The cached client, plus the username and password it was built with, which are compared
        /// on each Authenticate call.
        /// </summary>
        private HttpClient authenticateClient;
        private string authenticateUsername;
        private string authenticatePassword;

        public OnlineAuthenticationService(IMobileServer server, IRegistrationService registrationService)
            : base(server)
        {
            this.registrationService = registrationService;
            Timeout = TimeSpan.FromSeconds(30);
            ServiceUrl = "auth";
        }

        #region IAuthenticationService

        public AuthenticationResponse Authenticate(Guid deviceGuid, Guid farmGuid, string username, string password)
        {
            try
            {
                using (var request = CreateRequest(HttpMethod.Post, "authenticate"))
                {
                    // The body is JSON holding the two Guids as strings. The credentials travel in
                    // the client, not the body.
                    request.Content = new StringContent(JsonSerialization.Serialize(new AuthenticationRequest()
                    {
                        FarmGuid = farmGuid.ToString(),
                        DeviceGuid = deviceGuid.ToString()
                    }), Encoding.UTF8, "text/json");

                    // The client is reused while the credentials stay the same and rebuilt when
                    // they change.
                    if (authenticateClient == null
                        || !string.Equals(authenticateUsername, username, StringComparison.Ordinal)
                        || !string.Equals(authenticatePassword, password, StringComparison.Ordinal))
                    {
                        if (authenticateClient != null)
                        {
                            authenticateClient.Dispose();
                        }
                        authenticateClient = CreateClient(new NetworkCredential(username, password));
                        authenticateUsername = username;
                        authenticatePassword = password;
                    }

                    // .Result blocks until the reply arrives. Failures surface wrapped in
                    // AggregateException, which is handled below.
                    using (var response = authenticateClient.SendAsync(request).Result)
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            return new AuthenticationResponse { Provider = this, Status = AuthenticationStatus.Unauthorised };
                        }

                        // Only a 200 response with content is parsed. Any other status, including
                        // other 2xx codes, gives NotAvailable.
                        if (response.StatusCode == HttpStatusCode.OK && response.Content != null)
                        {
                            string content = response.Content.ReadAsStringAsync().Result;
                            var result = JsonSerialization.Deserialize<AuthenticationResponse>(content);
                            // Provider is not a data member, so it is set here after parsing.
                            result.Provider = this;

                            // The registration is rewritten only when the server's PIN differs by
                            // ordinal comparison, which avoids a save on every login.
                            var registration = registrationService.LoadRegistrationResponse(false);
                            if (string.CompareOrdinal(registration.DevicePin, result.DevicePin) != 0)
                            {
                                registration.DevicePin = result.DevicePin;
                                registrationService.SaveRegistrationResponse(registration);
                            }
                            return result;
                        }

                        return new AuthenticationResponse { Provider = this, Status = AuthenticationStatus.NotAvailable };
                    }
                }
            }
            catch (AggregateException ae)
            {
                // A TaskCanceledException, as a timeout raises, is logged as the whole aggregate.
                // Any other first inner exception is logged on its own.
                if (ae.InnerExceptions.Count > 0 && !(ae.InnerExceptions[0] is TaskCanceledException))
                {
                    LogManager.Log<OnlineAuthenticationService>(ae.InnerExceptions[0]);
                }
                else
                {
                    LogManager.Log<OnlineAuthenticationService>(ae);
                    
                }
                return new AuthenticationResponse { Provider = this, Status = AuthenticationStatus.NotAvailable };
            }
            catch (Exception ex)
            {
                // Any other exception, such as a failed PIN save, is logged and reported as
                // NotAvailable.
                LogManager.Log<OnlineAuthenticationService>(ex);
                return new AuthenticationResponse { Provider = this, Status = AuthenticationStatus.NotAvailable };
            }
        }

        private class AuthenticationRequest
        {
            public string FarmGuid { get; set; }
            public string DeviceGuid { get; set; }
        }

        public bool Register(string username, string password, RegisterRequest request)
        {
            try
            {
                using (var httpRequest = CreateRequest(HttpMethod.Post, "/device/register"))
                {
                    httpRequest.Content = new StringContent(JsonSerialization.Serialize(request), Encoding.UTF8, "text/json");
                    // Each registration builds and disposes its own client with the given
                    // credentials. Any failure, including a network error, returns false.
                    using (var client = CreateClient(new NetworkCredential(username, password)))
                    {
                        using (var response = client.SendAsync(httpRequest).Result)
                        {
                            return response.IsSuccessStatusCode;
                        }

                    }
                }
            }
            catch 
            {
                return false;
            }
        }

        public AuthorisationResponse Authorise(string username, string password)
        {
            try
            {
                // Authorise also builds a per-call client, and unlike Authenticate it sends no
                // body.
                using (var client = CreateClient(new NetworkCredential(username, password)))
                {
                    using (var request = CreateRequest(HttpMethod.Post, "authorise"))
                    {
                        request.Headers.Add("Connection", "Keep-Alive");
                        using (var response = client.SendAsync(request).Result)
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                return new AuthorisationResponse { Status = AuthenticationStatus.Unauthorised };
                            }
                       
                            // Null content or a non-success status gives NotAvailable. Otherwise
                            // the JSON body is parsed, and AuthenticationService still checks its
                            // FarmGuid.
                            return response.Content == null || !response.IsSuccessStatusCode
                                ? new AuthorisationResponse {Status = AuthenticationStatus.NotAvailable}
                                : JsonSerialization.Deserialize<AuthorisationResponse>(response.Content.ReadAsStringAsync().Result);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Log<OnlineAuthenticationService>(ex);
                return new AuthorisationResponse { Status = AuthenticationStatus.NotAvailable };
            }
        }

        #endregion

        /// <summary>
        /// An empty nested type with no members.
        /// </summary>
        public class RegisterResponse
        {
            
        }
    }
}
