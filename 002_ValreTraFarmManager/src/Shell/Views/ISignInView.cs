/*
 * Shown for one farm Guid; SignIn passes a string back, and HandleSignInComplete reports success.
 */
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    using UI;

    public interface ISignInView : IView
    {
        void Show(Guid farmGuid);
        Action<string> SignIn { get; set; }
        void HandleSignInComplete(bool success);
    }
}
