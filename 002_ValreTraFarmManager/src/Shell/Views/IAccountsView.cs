/*
 * Account picker: it lists accounts and raises Select, Authorise and Register through settable
 * callbacks, the last two taking two strings each. Busy toggles a waiting state, Reset reloads the
 * list, and the Handle methods and UnableToSelectAccount report outcomes; HandleAccountAdded
 * returns a bool.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Shell.Views
{
    public interface IAccountsView : IView
    {
        void Show(IEnumerable<IAccount> farms);

        Action<IAccount> Select { get; set; }
        Action<string, string> Authorise { get; set; }
        Action<string, string> Register { get; set; }

        bool Busy { get; set; }

        void Reset(IEnumerable<IAccount> farms);
        void HandleAuthenticationResponse(AuthoriseResponse resp);
        void HandleRegistrationFailed();
        void UnableToSelectAccount();
        bool HandleAccountAdded(IAccount account);
    }
}
