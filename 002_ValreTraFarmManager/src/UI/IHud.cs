/*
 * Status overlay contract: Show with optional status text, three Dismiss variants that each take
 * an optional Action, and toasts. allowInteraction defaults to false.
 */
using System;

namespace ValreTra.FarmManager.UI
{
    public interface IHud
    {
        void Show(bool allowInteraction = false);
        void Show(string status, bool allowInteraction = false);
        void Dismiss(Action action = null);
        void DismissWithSuccess(string message, Action action = null);
        void DismissWithError(string message, Action action = null);
        void ShowToast(string message, bool allowInteraction = false);
    }
}
