/*
 * Binds the parameters extracted from one URL to the handler of the matching route, so Execute
 * runs that handler with them.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.UI
{
	public class RouteInfo
	{
		private IRouteHandler Handler { get; set; }

		public RouteInfo(Dictionary<string, string> parameters, IRouteHandler handler)
		{
			this.Parameters = parameters;
			this.Handler = handler;
		}

		public Dictionary<string, string> Parameters { get; private set; }

		public object Execute()
		{
			return Handler.Execute(Parameters);
		}
	}
}
