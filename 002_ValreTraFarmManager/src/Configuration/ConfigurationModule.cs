using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration
{
	/// <summary>
	/// Registers the configuration schema and offers the farm's setup screens on the home screen.
	/// </summary>
	public class ConfigurationModule : Module, IHomeScreenModule
	{
		readonly List<IHomeAction> actions = new List<IHomeAction>();

		public override void Initialize()
		{
			Container.Current.Register<IDbSchema, ConfigurationSchema>(Lifestyle.Transient, typeof(ConfigurationSchema).ToString());
		}

		public override void Start()
		{
		}

		public string Name => Locale.Current.GetText("CONFIGURATION");

		public string Description => Locale.Current.GetText("CONFIGURATION_DESCRIPTION");

		public bool Visible => GetChildActions().Count > 0;

		public event Action Updated;

		public bool HasChildItems => true;

		public List<IHomeAction> GetChildActions()
		{
			if (actions.Count == 0)
			{
				var perms = ServiceLocator.Current.GetInstance<IPermissionsService>();
				Add(perms, "Configuration/WorkTypesOverview/Start", "CONFIGURATION_WORKTYPES");
				Add(perms, "Configuration/Setting/Start", "SETTINGS");
				Add(perms, "Picking/Pickers/Start", "PICKING_PICKERS");
				Add(perms, "Picking/Products/Start", "PICKING_PRODUCTS");
				Add(perms, "Houses/Houses/Start", "HOUSES");
			}

			return actions;
		}

		private void Add(IPermissionsService perms, string route, string textKey)
		{
			if (perms.IsAllowed(route, perms.IsAllowed("FullAccess", true)))
				actions.Add(new ChildHomeAction(Locale.Current.GetText(textKey), Locale.Current.GetText(textKey + "_DESCRIPTION"), a => Navigator.Go(route)));
		}
	}
}
