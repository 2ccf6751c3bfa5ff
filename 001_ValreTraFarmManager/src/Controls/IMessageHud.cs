/*
 * HUD icon choices, plus a message HUD that closes after showing success or error, then runs an
 * action after a delay.
 */
namespace ValreTra.FarmManager.Controls
{
    using ValreTra.FarmManager.UI;
    using System;

    public enum HudIcon { Spinner, Tick, Cross, None }

    public interface IMessageHud : IHud
    {
        void DismissWithSuccess(string message, Action closeAction, int delay = 1);
        void DismissWithError(string message, Action closeAction, int delay = 1);
    }
}
