/*
 * Registers the packaging database schema with the container during initialization and offers the
 * home screen a packaging entry whose child actions depend on the user's permissions. The child
 * action list is built on the first call to GetChildActions and then kept. Visible calls
 * GetChildActions, so a visibility check also fills that list.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging
{
    internal class PackagingModule : Module, IHomeScreenModule
    {
        private readonly List<IHomeAction> actions = new List<IHomeAction>();

        public override void Initialize()
        {
            Container.Current.Register<IDbSchema, PackagingSchema>(Lifestyle.Transient, typeof(PackagingSchema).ToString());
        }

        public override void Start()
        {
        }

        public string Name => Locale.Current.GetText("PACKAGING");

        public string Description { get; private set; }

        public bool Visible => GetChildActions().Count > 0;

        public event Action Updated;

        public bool HasChildItems => true;

        public List<IHomeAction> GetChildActions()
        {
            // An empty list is rebuilt on every call, so when no permission is granted the
            // permission checks run again each time.
            if(actions.Count == 0)
            {
                var svc = ServiceLocator.Current.GetInstance<IPermissionsService>();
                if (svc.IsAllowed("Packaging/Stock/Start", svc.IsAllowed("FullAccess", true)))
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("PACKAGING_STOCK"), Locale.Current.GetText("PACKAGING_STOCK_DESCRIPTION"),(a)=> {Navigator.Go("Packaging/PackagingStock/Start"); }));
            }
            return actions;
        }
    }
}
