/*
 * Loads the farm service when the step is initialized. On Perform it navigates to the home screen
 * and advances the procedure at once, without waiting for user input.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Startup
{
    public class HomeScreenStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            var farmService = ServiceLocator.Current.GetInstance<IFarmService>();
            farmService.Load();
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            Navigator.Go("Shell/Home/Start");
            procedure.Next();
        }
    }
}
