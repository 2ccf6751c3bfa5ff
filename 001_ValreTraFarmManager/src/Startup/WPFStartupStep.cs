using System;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Startup
{
    /// <summary>
    /// Registers the WPF app's own implementations of what the core leaves to the platform: the
    /// UI dispatcher, device, settings, currencies, HUD, cryptography and texts, and the folders
    /// the app reads. It does all its work in Initialize, before later steps resolve anything.
    /// </summary>
    public class WPFStartupStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            Container.Current.Register<IDispatcherFacade, DispatcherFacade>(Lifestyle.Singleton);
            // One device instance, so the identity set at sign-in is seen by every later caller.
            Container.Current.Register<IDeviceInfo, DeviceInfo>(Lifestyle.Singleton);
            Container.Current.Register<ILocalSettings, DeviceSettings>(Lifestyle.Singleton);
            Container.Current.Register<ICurrencyResolver, CurrencyCodeMapper>(Lifestyle.Singleton);
            // MessageHud is also the IMessageHud that view models ask the IHud for.
            Container.Current.Register<IHud, MessageHud>(Lifestyle.Singleton);

            Security.Cryptography.SHA256.SetType(typeof(Infrastructure.Security.Cryptography.SHA256));
            Security.Cryptography.Rijndael.SetType(typeof(Infrastructure.Security.Cryptography.Rijndael));
            Security.Cryptography.MD5.SetType(typeof(Infrastructure.Security.Cryptography.MD5));

            Locale.SetCurrent(new WpfLocale());

            // The accounts, their farm folders and the keychain live in the app's own folder,
            // which FarmManagerApp creates before the steps run.
            var appData = ApplicationFolders.Get(AppFolder.AppData);
            ApplicationFolders.Set(AppFolder.Root, appData);
            ApplicationFolders.Set(AppFolder.UserLocal, appData);
            ApplicationFolders.Set(AppFolder.Documents, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
