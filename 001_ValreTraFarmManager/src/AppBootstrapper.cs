/*
 * Starts the application through Caliburn.Micro and connects its service location to the shared
 * Container.Current. Configure creates the app object, fills the container and then starts the
 * app. RegisterComponents scans this assembly for views and registers them as singletons,
 * alongside fixed service bindings. GetInstance, GetAllInstances and BuildUp pass Caliburn's
 * lookups to that same container. OnStartup then shows the IShellWindow root view.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace ValreTra.FarmManager
{
   public class AppBootstrapper : BootstrapperBase
   {         
      /// <summary>
      /// Passing true makes the bootstrapper attach to the running WPF Application, and Initialize
      /// starts the Caliburn runtime, which calls Configure.
      /// </summary>
      public AppBootstrapper() : base(true)
      {
         Initialize();
      }

      protected override void Configure()
      {               
         var app = new FarmManagerApp();

         // Registration runs before app.Start().
         RegisterComponents(); 

         app.Start();
      }

      protected override void OnStartup(object sender, StartupEventArgs e)
      {
         // Blocks until the root view is shown, then applies the dark Telerik palette.
         DisplayRootViewForAsync<IShellWindow>().GetAwaiter().GetResult();
         Telerik.Windows.Controls.VisualStudio2013Palette.LoadPreset(Telerik.Windows.Controls.VisualStudio2013Palette.ColorVariation.Dark); 
      }

      private void RegisterComponents()
      {
         var container = Container.Current;

         // The factory reads views from this assembly.
         var factory = new ViewModelViewFactory(Container.Current)
         {
            ViewAssembly = this.GetType().Assembly
         };

         container.RegisterInstance<IViewFactory>(factory);

         var viewType = typeof(IView);
         var userControlType = typeof(System.Windows.Controls.UserControl);

         var assembly = Assembly.GetAssembly(GetType());

         foreach (var type in assembly.GetTypes())
         {
            if (type.IsClass && !type.IsAbstract)
            {
               if (viewType.IsAssignableFrom(type))
               {
                  // Get the interface that derives from IView (not IView itself)
                  var iview = type.GetInterfaces().FirstOrDefault(i => viewType.IsAssignableFrom(i) && viewType != i);

                  if (iview != null)
                  {
                     Container.Current.Register(iview, type, Lifestyle.Singleton);
                  }
                  else
                  {
                     Container.Current.Register(type, Lifestyle.Singleton);
                  }
               }
               else if (userControlType.IsAssignableFrom(type) && type.Name.EndsWith("View"))
               {
                  Container.Current.Register(type, Lifestyle.Singleton);
               }
            }
         }

         Container.Current.Register<IAuthenticateView, AuthenticateViewModel>(Lifestyle.Singleton);

         Container.Current.RegisterInstance<IWindowManager>(new WindowManager());
         Container.Current.RegisterInstance<IEventAggregator>(new EventAggregator());
         Container.Current.Register<IDialogManager, DialogViewModel>(Lifestyle.Singleton);
         Container.Current.Register<IShellWindow, ShellViewModel>(Lifestyle.Singleton);
         Container.Current.Register<IMessageBox, MessageBoxViewModel>(Lifestyle.Singleton);
         Container.Current.Register<IKeychain, ApplicationDataKeychain>(Lifestyle.Singleton);
         Container.Current.Register<IAccountService, AccountService>(Lifestyle.Singleton);
      }

      protected override object GetInstance(Type serviceType, string key)
      {
         // A null or empty key resolves by type alone; any other key also selects by key.
         if (string.IsNullOrEmpty(key))
         {
            return ValreTra.FarmManager.Infrastructure.Container.Current.Resolve(serviceType);
         }

         return ValreTra.FarmManager.Infrastructure.Container.Current.Resolve(serviceType, key);
      }

      protected override IEnumerable<object> GetAllInstances(Type serviceType)
      {
         return ValreTra.FarmManager.Infrastructure.Container.Current.ResolveAll(serviceType);
      }

      protected override void BuildUp(object instance)
      {
         ValreTra.FarmManager.Infrastructure.Container.Current.BuildUp(instance);
      }
   }
}
