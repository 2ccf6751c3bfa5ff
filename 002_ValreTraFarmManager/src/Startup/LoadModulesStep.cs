/*
 * Asks the module loader for its modules during Initialize and calls Initialize on each in the
 * order returned. Perform only advances the procedure.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common;

namespace ValreTra.FarmManager.Startup
{
    public class LoadModulesStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            var modules = ServiceLocator.Current.GetInstance<IModuleLoader>().Load();
            foreach (var module in modules)
            {
                module.Initialize();
            }
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
