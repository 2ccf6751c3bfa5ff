/*
 * Configures start-up on top of the FMApp base class. Before start it creates the local data
 * folder and registers numbered upgrade operations. It also supplies the version string and the
 * ordered list of startup steps. GetStartupSteps is an iterator, so each step object is created
 * only when the caller enumerates to it, in the order written, and a new enumeration creates new
 * instances.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Core;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Startup;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ValreTra.FarmManager
{
    public class FarmManagerApp : FMApp
    {
        protected override void BeforeStart()
        {
            CreateApplicationFolders();
            ConfigureUpgrades();
        }

        /// <summary>
        /// Reads the four-part version of the assembly containing this class, for example 1.2.0.0.
        /// </summary>
        public override string ApplicationVersion =>
            Assembly.GetExecutingAssembly().GetName().Version.ToString();

        protected override IEnumerable<IProcedureStep> GetStartupSteps()
        {
            yield return new StartupStep();
            yield return new WPFStartupStep();
            yield return new ConfigurationStep();
            yield return new AccountSelectorStep();
            yield return new SignInStep();
            yield return new LoadModulesStep();
            yield return new InitializeDatabaseStep();
            yield return new UpgradeStep();
            yield return new RegisterSyncStep();
            yield return new LoadPermissionsStep();
            yield return new ReUploadDataStep();
            yield return new PushStep();
            yield return new HomeScreenStep();
            yield return new UpdateStep();
        }

        private static void CreateApplicationFolders()
        {
            // Resolves to LocalApplicationData\ValreTra\FarmManager. CreateDirectory creates any
            // missing parents and does nothing if the folder exists.
            string applicationData = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ValreTra", "FarmManager");
            Directory.CreateDirectory(applicationData);
            // Registers the path under AppFolder.AppData so other code can look it up rather than
            // rebuild it.
            ApplicationFolders.Set(AppFolder.AppData, applicationData);
        }

        private void ConfigureUpgrades()
        {
            // One UpgradeOperations instance backs all three delegates, so any state it holds is
            // shared between them.
            var upgradeOperations = new UpgradeOperations();
            // Each operation is registered under an integer key, here 1 to 3.
            UpgradeStep.AddOperation(1, upgradeOperations.FixDesptchReferences);
            UpgradeStep.AddOperation(2, upgradeOperations.ReindexDb);
            UpgradeStep.AddOperation(3, upgradeOperations.ResetSubscription);
        }
    }
}
