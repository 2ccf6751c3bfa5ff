/*
 * Keeps the global, ordered route list and turns a URL into a RouteInfo. The first route that
 * matches and declares at least one parameter wins. Its parameters come from the path, the query
 * string and the full URL.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace ValreTra.FarmManager.UI
{
	public static class Routing
	{
		static readonly List<Route> routes = new List<Route>();
		public static List<Route> Routes { get { return routes; } }
		public const string UrlKey = "$url$";

		public static RouteInfo GetRouteInfo(string url)
		{
			var parts = url.Split('?');
			var rawUrl = parts.Length == 0 ? url : parts[0];

			foreach (var route in Routes)
			{
				string pattern = route.GetRegExpPattern();
				var match = Regex.Match(rawUrl, pattern);
				var paramNames = route.GetParameterNames();

				if (match != null && match.Length != 0 && paramNames.Length != 0)
				{
					var parameters = new Dictionary<string, string>(paramNames.Length+1);
					parameters.Add(UrlKey, url);
					
					foreach (var paramName in paramNames)
					{
						var param = match.Groups[paramName];
						// Route parameters that captured nothing are stored as null.
						parameters.Add(paramName, param.Value != string.Empty ? param.Value : null);
					}
						
					if (parts.Length > 1) {
						ParseQueryString(parts[1], parameters);
					}
					
					return new RouteInfo(parameters, route.Handler);
				}
			}

			return null;
		}
		
		private static void ParseQueryString(string queryString, Dictionary<string, string> parameters)
		{
			var pairs = queryString.Split('&');
			
			if (pairs.Length == 0) {
				pairs = new string[] { queryString };
			}
			
			foreach (var pair in pairs.Select(pair => pair.Split('=')))
			{
				// Query values override path values of the same name; for example
				// "edit?id=7&n=a%20b" adds id "7" and n "a b". A pair that lacks exactly one '='
				// gets null.
				parameters[pair[0]] = pair.Length == 2 ? Uri.UnescapeDataString(pair[1]) : null;
			}
		}
	}
}
