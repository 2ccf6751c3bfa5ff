/*
 * Holds per-route device permissions, loaded by Setup, and answers route queries from them. A
 * route with no entry falls back differently in each method: IsAllowed returns the caller's
 * default, ShouldAuthenticate returns false, and GetPermission returns Yes with a null password.
 */
using System;
using ValreTra.FarmManager.Shell.Data;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;

using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Shell.Service;


namespace ValreTra.FarmManager.Shell.Service
{
	internal class PermissionsService : IPermissionsService
	{
		/// <summary>
		/// Maps a route to its permission level (Item1) and its stored password (Item2).
		/// </summary>
		private readonly Dictionary<string, Tuple<PermissionAllowed, string>> allPermissions = new Dictionary<string, Tuple<PermissionAllowed, string>>();

		public bool IsAllowed(string route, bool defaultPermission = true)
		{
			Tuple< PermissionAllowed, string> devicePermission;
				if (allPermissions != null && allPermissions.TryGetValue(route, out devicePermission))
				{
					// Any level other than No counts as allowed, including the password levels, so
					// IsAllowed never checks a password.
					return devicePermission.Item1 != PermissionAllowed.No;
				}

			return defaultPermission;	
		}

		public bool ShouldAuthenticate(string route, out string password)
		{
			password = null;
			Tuple<PermissionAllowed, string> devicePermission;

			if (allPermissions == null || !allPermissions.TryGetValue(route, out devicePermission))
			{
				return false;
			}

			// Only the levels that are neither Yes nor No can require authentication, and only
			// when the stored password is non-blank.
			if (devicePermission.Item1 == PermissionAllowed.No || devicePermission.Item1 == PermissionAllowed.Yes)
			{
				return false;
			}

			password = devicePermission.Item2;
			return !string.IsNullOrWhiteSpace(password);
		}

		public PermissionAllowed GetPermission(string route, out string password)
		{
			Tuple<PermissionAllowed, string> devicePermission;
			if (allPermissions != null && allPermissions.TryGetValue(route, out devicePermission))
			{
				password = devicePermission.Item2;
				// FirstPassword and SecondPassword are reported as Password. The password comes
				// from the farm's Level1Password or Level2Password, and the farm is loaded on
				// demand. If no farm exists, the stored Item2 password is kept.
				if (devicePermission.Item1 == PermissionAllowed.FirstPassword)
				{
					var service = ServiceLocator.Current.GetInstance<IFarmService>();
					if (!service.IsLoaded)
					{
						service.Load();
					}

					if (service.Farm != null)
					{
						password = service.Farm.Level1Password;
					}
					return PermissionAllowed.Password;
				}
				if (devicePermission.Item1 == PermissionAllowed.SecondPassword)
				{
					var service = ServiceLocator.Current.GetInstance<IFarmService>();
					if (!service.IsLoaded)
					{
						service.Load();
					}

					if (service.Farm != null)
					{
						password = service.Farm.Level2Password;
					}
					return PermissionAllowed.Password;
				}

				return devicePermission.Item1;
			}

			password = null;
			return PermissionAllowed.Yes;
		}

		internal void Setup(IEnumerable<DevicePermissionData> permissions)
		{
			// Clearing first means each Setup replaces the whole set. When DevicePermission values
			// repeat, the last entry wins.
			allPermissions.Clear();
			foreach (var item in permissions)
			{
				allPermissions[item.DevicePermission] = new Tuple<PermissionAllowed, string>(item.Allowed, item.Password);
			}
		}
	}
}
