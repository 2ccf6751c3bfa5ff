/*
 * Pairs events with responses: Authorise carries two strings and Register one, and each has a
 * matching Handle method for its outcome.
 */
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    using Service;
    using UI;

    public interface IRegistrationView : IView
    {
        event Action<string, string> Authorise;
        void HandleAuthenticationResponse(AuthoriseResponse response);
        event Action<string> Register;
        void HandleRegistrationComplete(bool success);
    }
}
