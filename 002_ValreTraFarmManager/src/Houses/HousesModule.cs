/*
 * Registers the houses database schema at initialization and offers a home-screen entry whose
 * child actions depend on the user's permissions. GetChildActions builds the action list once,
 * adding an overview action and a cycles action each only if its permission check passes. Visible
 * reads that same list, so the first visibility check is what triggers the permission lookups.
 * Each action navigates to a fixed route.
 */
using System;
using System.Collections.Generic;

using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses
{
	public class HousesModule : Module, IHomeScreenModule
	{
		public override void Initialize()
		{
			// Registered as transient under the type's full name as key, so it can sit beside
			// other IDbSchema registrations instead of replacing them.
			Container.Current.Register<IDbSchema, HousesSchema>(Lifestyle.Transient, typeof(HousesSchema).ToString());
		}

		public override void Start()
		{
		}

		public string Name
		{
			get { return Locale.Current.GetText("HOUSES"); }
		}

		public string Description
		{
			get { return Name; }
		}

		readonly List<IHomeAction> actions = new List<IHomeAction>();

		public bool Visible
		{
			// Calls GetChildActions, so asking for visibility may query permissions; with both
			// checks denied the entry is hidden.
			get { return GetChildActions().Count > 0; }
		}

		public event System.Action Updated;

		public bool HasChildItems { get { return true; } }

		public List<IHomeAction> GetChildActions()
		{

			// The list is filled on the first call and reused after that. If neither permission is
			// granted it stays empty, and every later call runs the checks again.
			if (actions.Count == 0)
			{
				var perms = ServiceLocator.Current.GetInstance<IPermissionsService>();

				// The result of the FullAccess check is passed as the second argument of the
				// route-specific check.
				if(perms.IsAllowed("Houses/Overview/Start", perms.IsAllowed("FullAccess", true)))
					actions.Add(new ChildHomeAction(Locale.Current.GetText("HOUSE_OVERVIEW"), Locale.Current.GetText("HOUSE_OVERVIEW_DESCRIPTION"), a => ShowHouseOverview()));
				
				if(perms.IsAllowed("Houses/Cycles/Start", perms.IsAllowed("FullAccess", true)))
					actions.Add(new ChildHomeAction (Locale.Current.GetText ("HOUSE_CYCLES"),
					                                 Locale.Current.GetText ("HOUSE_CYCLES_DESCRIPTION"),
					                                 a => ShowHouseCycles ()));
				
			}

			return actions;
		}

		private static void ShowHouseOverview()
		{
			Navigator.Go("Houses/Overview/Start");
		}

		private static void ShowHouseCycles ()
		{
		    Navigator.Go("Houses/CycleHome/Show");
		}
	}
}
