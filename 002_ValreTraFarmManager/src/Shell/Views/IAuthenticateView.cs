/*
 * Runs authentication against a password, reporting the outcome through the bool callback.
 */
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    public interface IAuthenticateView
    {
         void Show(Action<bool> authenticated, string password, bool resetContentPanel = true);
    }
}
