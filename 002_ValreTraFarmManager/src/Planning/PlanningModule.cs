/*
 * Adds the planning entry to the home screen: Initialize registers the planning database schema,
 * and the home screen asks for the child actions. GetChildActions builds the actions the user's
 * permissions allow on its first call and keeps them in the list. Visible and HasChildItems both
 * go through GetChildActions, so the first check of either one does the permission lookup. Each
 * action navigates to its own route.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning {

	class PlanningModule : Common.Modularity.Module, IHomeScreenModule {

		readonly List<IHomeAction> actions = new List<IHomeAction>();

		public override void Initialize() {
			// The schema is registered under its type's full name as the key.
			Container.Current.Register<IDbSchema, PlanningSchema>(Lifestyle.Transient, typeof(PlanningSchema).ToString());
		}
		
		public override void Start() {
		}

		public string Name {
			// The name is looked up in the current locale on every read.
			get { return Locale.Current.GetText("PLANNING"); }
		}
		
		public string Description {
			get { return Name; }
		}
		
		public bool Visible {
			get { return HasChildItems; }
		}

		public event Action Updated;

		public bool HasChildItems {
			get { return GetChildActions().Count > 0; }
		}
		
		public List<IHomeAction> GetChildActions() {
			// The list is filled only while it is empty, so if no action is allowed, the
			// permissions are checked again on every call.
			if(actions.Count == 0) {
				var permissions = ServiceLocator.Current.GetInstance<IPermissionsService>();
				
				// The result of the FullAccess check is passed as the second argument of the
				// route's own check.
				if( permissions.IsAllowed("Planning/HousePlan/Start", permissions.IsAllowed("FullAccess", true)) ) {
					actions.Add(new ChildHomeAction(Locale.Current.GetText("HOUSE_PLAN"),
					                                Locale.Current.GetText("HOUSE_PLAN_DESCRIPTION"), (a) => { Navigator.Go("Planning/HousePlan/Start"); }));
	            }
	            
	            if( permissions.IsAllowed("Planning/Forecast/Start", permissions.IsAllowed("FullAccess", true)) ) {
					actions.Add(new ChildHomeAction(Locale.Current.GetText("FORECAST"), 
					                                Locale.Current.GetText("FORECAST_DESCRIPTION"), (a) => { Navigator.Go("Planning/Forecast/Start"); }));
	            }

			}
			return actions;
		}

	}
}
