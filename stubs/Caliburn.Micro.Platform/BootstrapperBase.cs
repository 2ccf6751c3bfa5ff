// Stand-in for the WPF platform part of Caliburn.Micro (not served by any package registry here): the bootstrapper.
// Only the members the app uses.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Starts the framework: Initialize sets up the WPF platform and IoC (through GetInstance, GetAllInstances
    /// and BuildUp), calls Configure and, when made for the application, runs OnStartup on its Startup event.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;
            PlatformProvider.Current = new WpfPlatformProvider();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            if (useApplication && Application.Current != null)
            {
                Application.Current.Startup += OnStartup;
            }

            Configure();
        }

        protected virtual void Configure()
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { GetInstance(service, null) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        /// <summary>
        /// Resolves the view model through IoC and shows it in a window through the IWindowManager from IoC.
        /// </summary>
        protected Task DisplayRootViewForAsync<TViewModel>()
        {
            return IoC.Get<IWindowManager>().ShowWindowAsync(IoC.GetInstance(typeof(TViewModel), null));
        }
    }
}
