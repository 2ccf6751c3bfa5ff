/*
 * Base for HTTP service clients. Subclasses supply the base address, credentials, service path and
 * timeout, and get back requests and clients preset for JSON, gzip and keep-alive.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ValreTra.FarmManager.Net
{
	public abstract class HttpService
	{
		protected string ServiceUrl { private get; set; }
		
		protected TimeSpan Timeout { private get; set; }
		
		protected abstract Uri GetBaseUrl();
		
		protected abstract ICredentials GetAuthenticator();
		
		protected HttpRequestMessage CreateRequest(HttpMethod method, string resource)
		{
			// The request URI is ServiceUrl, a slash, then resource; for example "api" and "farms"
			// give "api/farms", which is resolved against the client's BaseAddress.
			var request = new HttpRequestMessage(method, ServiceUrl + "/" + resource)
			{
				Method = method,
				Headers = { { "Connection", "Keep-Alive" } }
			};
			
			return request;
		}
		
		protected HttpClient CreateClient()
		{
			return CreateClient(GetAuthenticator());
		}
		
		protected HttpClient CreateClient(ICredentials authenticator)
		{
			var handler = new HttpClientHandler();
			handler.Credentials = authenticator;
			handler.AutomaticDecompression = DecompressionMethods.GZip;
			// Credentials are sent up front only when some were supplied.
			handler.PreAuthenticate = authenticator != null;

			var client = new HttpClient(handler) {
				BaseAddress = GetBaseUrl(),
				Timeout = Timeout,
				DefaultRequestHeaders = {
					Accept = { new MediaTypeWithQualityHeaderValue("application/json") },
					Connection = { "Keep-Alive" }
				}
			};
		
			return client;
		}
	}
}
