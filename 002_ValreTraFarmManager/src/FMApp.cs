/*
 * Base class for the application. Its constructor builds the global container and registers the
 * container in itself. It then registers the controller and view factories, adds the single
 * module/controller/action/id route, and records itself as the instance. Start runs the
 * BeforeStart hook, then builds a Procedure over the subclass's startup steps and calls Next on it
 * once.
 */
using System.Linq;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.UI;
using static ValreTra.FarmManager.UI.Routing;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Common.Modularity;

namespace ValreTra.FarmManager
{
    public abstract class FMApp
    {
        private Procedure startupProcedure;
        private static FMApp Instance { get; set; }
        public abstract string ApplicationVersion { get; }

        protected FMApp()
        {
            Container.Current = CreateContainer();

            Container.Current.RegisterInstance(Container.Current);

            // Configure must run before ConfigureRouting, because the route handler resolves
            // IControllerFactory from the container at that moment.
            Configure();

            ConfigureRouting();

            Instance = this;
        }

        private void ConfigureRouting()
        {

            Routes.Add(new Route("{module}/{controller}/{action}/{id}", new ControllerRouteHandler(Container.Current.Resolve<IControllerFactory>())));
        }

        protected IContainer CreateContainer()
        {
            return new TinyContainer();
        }

        private void Configure()
        {
            Container.Current.RegisterInstance<IControllerFactory>(new ControllerFactory("ValreTra.FarmManager"));
            // Views are looked up in the concrete subclass's assembly.
            Container.Current.RegisterInstance<IViewFactory>(new ViewFactory(Container.Current) { ViewAssembly = GetType().Assembly });
        }

        protected abstract IEnumerable<IProcedureStep> GetStartupSteps();

        public void Start()
        {
            BeforeStart();
            startupProcedure = new Procedure(this.GetStartupSteps().ToArray());
            startupProcedure.Next();
        }

        protected virtual void BeforeStart()
        {
        }
    }
}
