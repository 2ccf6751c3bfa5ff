/*
 * Adds the picking area to the home screen and registers its database schema. Initialize registers
 * PickingSchema. GetChildActions then builds, on its first call, one child action for each picking
 * screen the permissions service allows, and each action navigates to a fixed route. Visible
 * depends on that list being non-empty, so the same permission checks decide whether the whole
 * module shows. Start does nothing.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking
{
	internal class PickingModule : Module, IHomeScreenModule
	{
		/// <summary>
		/// Filled on the first GetChildActions call that finds it empty, then returned as-is. Later
		/// permission changes are not picked up while the list holds at least one action.
		/// </summary>
		readonly List<IHomeAction> actions = new List<IHomeAction>();
		 
		public override void Initialize()
		{
			// The full type name is the registration key, so this schema is stored separately from
			// other IDbSchema registrations. Transient means each resolve creates a new
			// PickingSchema.
			Container.Current.Register<IDbSchema, PickingSchema>(Lifestyle.Transient, typeof(PickingSchema).ToString());
		}

		public override void Start()
		{
		}

		public string Name
		{
			get
			{
				return Locale.Current.GetText("PICKING");
			}
		}

		public string Description
		{
			get
			{
				return Name;
			}
		}

		public bool Visible
		{
			get
			{
				// Reading Visible runs the permission checks and fills the action cache as a side
				// effect.
				return GetChildActions().Count > 0;
			}
		}

		public event Action Updated;

		public bool HasChildItems
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Each permission is checked in a fixed order, and that order is the order of the returned
		/// list. The first three checks use IsAllowed's own default for routes the device has no
		/// entry for.
		/// </summary>
		public List<IHomeAction> GetChildActions()
		{
			if (actions.Count == 0)
			{
				var service = ServiceLocator.Current.GetInstance<IPermissionsService> ();
				if (service.IsAllowed("Picking/Dashboard/Start"))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_DASHBOARD"), 
						Locale.Current.GetText("PICKING_DASHBOARD_DESCRIPTION"), 
						a => ShowDashboard()));
				}

				if (service.IsAllowed("Picking/PickingOverview/Start"))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_OVERVIEW"), 
						Locale.Current.GetText("PICKING_OVERVIEW_DESCRIPTION"), 
						a => ShowOverview()));
				}

				if (service.IsAllowed("Picking/PickingOverviewKiosk/Start"))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_OVERVIEW_KIOSK"), 
						Locale.Current.GetText("PICKING_OVERVIEW_KIOSK_DESCRIPTION"), 
						a => ShowKioskOverview()));
				}

				bool defaultPermission = false; // User must explicitly be allowed
				if (service.IsAllowed("Picking/RecordPicking/Start", defaultPermission))
				{
					
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_RECORD"), 
						Locale.Current.GetText("PICKING_RECORD_DESCRIPTION"), 
						a => ShowRecordPicking()));
				}
				
				// For a route with no entry, the fallback is whatever the FullAccess permission
				// resolves to. A device with FullAccess allowed therefore sees this screen unless
				// it is explicitly denied.
				if (service.IsAllowed("Picking/PickingRate/Start", service.IsAllowed("FullAccess")))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_PICKING_RATE"), 
						Locale.Current.GetText("PICKING_PICKING_RATE_DESCRIPTION"), 
						a => ShowPickingRate()));
				}
				
				if (service.IsAllowed("Picking/PickingRateWeek/Start", service.IsAllowed("FullAccess")))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_PICKING_RATE_WEEK"),
						Locale.Current.GetText("PICKING_PICKING_RATE_WEEK_DESCRIPTION"),
						a => Navigator.Go("Picking/PickingRateWeek/Start")));
				}

				// The explicit true shows this screen for any device that has no entry for the
				// route.
				if (service.IsAllowed("Picking/PickedQuantities/Show", true))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_QUANTITIES"), 
						Locale.Current.GetText("PICKING_QUANTITIES_DESCRIPTION"), 
						a => ShowPickedQuantities()));
				}

				defaultPermission = false; // User must explicitly be allowed
				if (service.IsAllowed("Picking/RecordTime/Start", defaultPermission))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_RECORD_TIME"), 
						Locale.Current.GetText("PICKING_RECORD_TIME_DESCRIPTION"), 
						a => ShowRecordTime()));
				}

				// The literal false works the same as defaultPermission above: no entry means
				// hidden.
				if (service.IsAllowed("Picking/Bonus/Start", false))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_BONUS"), 
						Locale.Current.GetText("PICKING_BONUS_DESCRIPTION"), 
						a => ShowBonus()));
				}

				// Same fallback to FullAccess as the picking-rate actions.
				if (service.IsAllowed("Picking/Wages/Start", service.IsAllowed("FullAccess")))
				{
					actions.Add(new ChildHomeAction(
						Locale.Current.GetText("PICKING_WAGES"), 
						Locale.Current.GetText("PICKING_WAGES_DESCRIPTION"), 
						a => ShowWages()));
				}
			}

			return actions;
		}

		void ShowKioskOverview()
		{
			Navigator.Go("Picking/PickingOverviewKiosk/Start");
		}

		void ShowRecordPicking()
		{
			Navigator.Go("Picking/RecordPicking/Start");
		}

		static void ShowOverview()
		{
			Navigator.Go("Picking/Overview/Start");
		}

		static void ShowPickingRate()
		{
			Navigator.Go("Picking/PickingRate/Start");
		}

		static void ShowBonus()
		{
			Navigator.Go("Picking/Bonus/Start");
		}

		static void ShowWages()
		{
			Navigator.Go("Picking/Wages/Start");
		}

		/// <summary>
		/// Navigates into the Attendance area, although the permission gating the action is
		/// Picking/RecordTime/Start.
		/// </summary>
		static void ShowRecordTime()
		{
			Navigator.Go("Attendance/RecordTime/Start");
		}

		static void ShowDashboard()
		{
			Navigator.Go("Picking/Dashboard/Start");
		}
	
		static void ShowPickedQuantities()
		{
			Navigator.Go("Picking/PickedQuantities/Show");
		}
	}
}
