/*
 * A base for HTTP services bound to the shared IMobileServer. Each request reads the server's
 * current URL and credentials, so changes made after construction apply. The default timeout is 10
 * seconds, which subclasses change. ServerName must be set before any request.
 */
using System;
using System.Net;
using ValreTra.FarmManager.Net;

namespace ValreTra.FarmManager.Client
{
    public abstract class MobileService : HttpService
    {
        private IMobileServer Server { get; set; }
        
        protected MobileService(IMobileServer server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            Server = server;
            Timeout = TimeSpan.FromSeconds(10);
        }

        protected override Uri GetBaseUrl()
        {
            return new Uri(Server.ServerName.Url);
        }
        
        protected override ICredentials GetAuthenticator()
		{
			return Server.Credentials;
		}
    }
}
