using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Shell
{
    /// <summary>
    /// Registers the shell's schema (farm, devices, settings, permissions, sync tables) and the farm service.
    /// </summary>
    public class ShellModule : Module
    {
        public override void Initialize()
        {
            Container.Current.Register<IDbSchema, ShellSchema>(Lifestyle.Transient, typeof(ShellSchema).ToString());
            Container.Current.Register<IFarmService, FarmService>(Lifestyle.Singleton);
        }

        public override void Start()
        {
        }
    }
}
