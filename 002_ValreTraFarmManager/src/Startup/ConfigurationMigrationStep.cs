/*
 * Does no work of its own: Perform only calls Next, so the procedure passes straight through this
 * step.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Common;
using MD = ValreTra.FarmManager.Shell.Data;
using OM = ValreTra.FarmManager.Infrastructure.ObjectMapper;

namespace ValreTra.FarmManager.Startup
{
    internal class ConfigurationMigrationStep : ProcedureStepBase
    {
        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
