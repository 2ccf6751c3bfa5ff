/*
 * Entry point for URL navigation. It first checks CanClose, then asks the permission service about
 * the URL, and prompts for a password when the permission requires one. Finally it resolves the
 * URL to a route and executes it.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.UI
{
	public static class Navigator
	{
		public static event Func<bool> CanClose;
		
		public static bool CanNavigate
		{
			get {
				// Invoking the multicast event runs every handler, but only the last handler's
				// return value decides; with no handlers, navigation is allowed.
				return CanClose == null || CanClose ();
			}
		}
		
		public static object Go(string url, params object[] args)
		{
			return Go(string.Format(url, args));
		}

		public static object Go(string url)
		{
			if (!CanNavigate) {
				return null;
			}

			var permissionService = ServiceLocator.Current.GetInstance<IPermissionsService> ();
			string hash;
			var permission = permissionService.GetPermission(url, out hash);
			
			if (permission == PermissionAllowed.Password && !string.IsNullOrWhiteSpace(hash)) {
				// The prompt navigates later from its callback, and only on success, so Go returns
				// null at once instead of the route's result.
				ServiceLocator.Current.GetInstance<IAuthenticateView>().Show(success => {
					if (success) {
						InternalGo(url);
					}
				}, hash, true);
				
				return null;
			}
			
			return InternalGo(url);	
		}
		
		private static object InternalGo(string url)
		{
			var routeInfo = Routing.GetRouteInfo(url);
			
			if (routeInfo == null) {
				throw new RoutingException(string.Format("Unable to find route for url {0}", url));
			}
			
			return routeInfo.Execute();
		}
	}
}
