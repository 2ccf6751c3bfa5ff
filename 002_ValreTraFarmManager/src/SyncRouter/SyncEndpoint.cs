/*
 * Talks to the sync server over HTTP for both directions of sync and for table schemas. In posts
 * the subscription and its transactions as JSON. Out fetches a page of server transactions past
 * the given anchor together with an end-of-data flag. GetTable answers schema lookups as the
 * ISyncSchemaProvider. Every call blocks on the task result and shares one lazily created
 * HttpClient, and failed responses become SyncException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Sync.Storage;

namespace ValreTra.FarmManager.SyncRouter
{
	public class SyncEndpoint : MobileService, ISyncEndpoint, ISyncSchemaProvider
	{
		private HttpClient client;
		private Uri BaseUrl { get; set; }

		public int DataSize { get; set; }

		public SyncEndpoint(IMobileServer server) : base(server)
		{
			BaseUrl = new Uri(server.ServerName.Url);
			ServiceUrl = "sync";
			// Requests may run up to 120 seconds, and DataSize defaults to 1000.
			Timeout = TimeSpan.FromSeconds(120);
			DataSize = 1000;
		}

		protected override Uri GetBaseUrl()
		{
			return BaseUrl;
		}

		public void In(Subscription subscription, List<Transaction> transactions)
		{
			var iRequest = new InRequest();
			iRequest.subid = subscription.Id;
			iRequest.farmguid = subscription.FarmGuid;
			iRequest.txns = transactions;
			var client = GetClient();

			using (var request = CreateRequest(HttpMethod.Post, "in"))
			{
				request.Content = new StringContent(JsonSerialization.Serialize(iRequest), Encoding.UTF8, "text/json");

				using (var restResponse = client.SendAsync(request).Result)
				{
					HandleResponse(restResponse);
				}
			}
		}

		public List<Transaction> Out(Subscription subscription, Anchor anchor, out bool eof)
		{
			eof = false;
			// With farm F, subscription S, anchor (3, 0, 7) and DataSize 1000 the path is
			// out/F/S?a1=3&a2=0&a3=7&d=1000; a DataSize of zero or less drops the d parameter.
			using (var request = CreateRequest(
											   HttpMethod.Get,
											   "out/" + subscription.FarmGuid + "/" + subscription.Id + "?a1=" + anchor.last1 + "&a2=" + anchor.last2 + "&a3=" + anchor.last3 + (DataSize > 0 ? "&d=" + DataSize : "")))
			{
				using (var restResponse = GetClient().SendAsync(request).Result)
				{
					HandleResponse(restResponse);
					var outresp = JsonSerialization.Deserialize<OutResponse>(restResponse.Content.ReadAsStringAsync().Result);
					eof = outresp.eof;
					return outresp.txns;
				}
			}
		}

		private static void HandleResponse(HttpResponseMessage restResponse)
		{
			if (restResponse.IsSuccessStatusCode)
			{
				return;
			}

			HandleErrorResponse(restResponse);
		}

		private class InRequest
		{
			public Guid subid { get; set; }
			public Guid farmguid { get; set; }
			public List<Transaction> txns { get; set; }
		}

		private class OutResponse
		{
			public bool eof { get; set; }
			public List<Transaction> txns { get; set; }
		}

		public SyncTable GetTable(string name)
		{
			using (var request = CreateRequest(HttpMethod.Get, "schema/" + name))
			{
				using (var httpResponse = GetClient().GetAsync(request.RequestUri).Result)
				{
					// 200 returns the parsed table, 410 Gone returns null so the schema resolver
					// gives up, and any other status throws.
					if (httpResponse.StatusCode == HttpStatusCode.OK)
					{
						return JsonSerialization.Deserialize<SchemaResponse>(httpResponse.Content.ReadAsStringAsync().Result).Table;
					}

					if (httpResponse.StatusCode == HttpStatusCode.Gone)
					{
						return null;
					}

					HandleErrorResponse(httpResponse);
				}
			}

			return null;
		}

		/// <summary>
		/// The reason phrase becomes the exception message, or "Unknown" when the response has
		/// none.
		/// </summary>
		private static void HandleErrorResponse(HttpResponseMessage response)
		{
			if (response.ReasonPhrase != null)
			{
				throw new SyncException(response.ReasonPhrase);
			}

			throw new SyncException("Unknown");
		}

		private HttpClient GetClient()
		{
			// The client is built on first use and reused for every later request.
			return client ?? (client = CreateClient());
		}

		private class SchemaResponse
		{
			public SyncTable Table { get; set; }
		}
	}
}
