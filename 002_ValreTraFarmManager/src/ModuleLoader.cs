/*
 * Supplies the application's modules in a fixed order, starting with the shell module.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Picking;
using ValreTra.FarmManager.Houses;
using ValreTra.FarmManager.Stock;
using ValreTra.FarmManager.Packaging;
using ValreTra.FarmManager.Attendance;
using ValreTra.FarmManager.Planning;
using ValreTra.FarmManager.Configuration;

namespace ValreTra.FarmManager
{
    public class ModuleLoader : IModuleLoader
    {
        private List<IModule> modules;

        public List<IModule> Load()
        {
            // The list is built on the first call and cached. Every later call returns the same
            // list object, so a change one caller makes to it is seen by later callers.
            return (modules != null) ? modules : (modules = new List<IModule>(Populate()));
        }

        private static IEnumerable<Module> Populate()
        {
            yield return new ShellModule();
            yield return new PickingModule();
            yield return new HousesModule();
            yield return new StockModule();
            yield return new PackagingModule();
            yield return new AttendanceModule();
            yield return new PlanningModule();
            yield return new ConfigurationModule();
        }
    }
}
