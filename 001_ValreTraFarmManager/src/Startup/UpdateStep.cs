using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Core;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Startup
{
    /// <summary>
    /// Creates the update service, which starts checking for updates on its timer, and registers
    /// it for the shell window (which disposes it) and the home screen (which hears its status).
    /// </summary>
    public class UpdateStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            var updateService = new UpdateService(ServiceLocator.Current.GetInstance<IEventAggregator>(), ServiceLocator.Current.GetInstance<ILocalSettings>());
            Container.Current.RegisterInstance(updateService);
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
