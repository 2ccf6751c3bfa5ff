/*
 * Holds startup at the sign-in screen until one of two events arrives: SignInSuccess advances the
 * procedure and RegistrationCleared steps it back. Both handlers remove both subscriptions, so
 * only the first of the two events is acted on. The subscriptions are made afresh on each Perform.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Startup
{
    public class SignInStep : ProcedureStepBase
    {
        IEventAggregator events;
        IProcedure procedure;

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            this.procedure = procedure;
            this.events = ServiceLocator.Current.GetInstance<IEventAggregator>();
            events.Subscribe<SignInSuccess>(Success);
            events.Subscribe<RegistrationCleared>(Cleared);
            Navigator.Go("Shell/SignIn/Start");
        }

        private void Success(SignInSuccess s)
        {
            Unsubscribe();
            procedure.Next();
        }

        private void Cleared(RegistrationCleared ac)
        {
            Unsubscribe();
            procedure.Previous();
        }

        private void Unsubscribe()
        {
            events.Unsubscribe<RegistrationCleared>(Cleared);
            events.Unsubscribe<SignInSuccess>(Success);
        }
    }
}
