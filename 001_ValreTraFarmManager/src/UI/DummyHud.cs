/*
 * An IHud whose status Show and success or error dismissals do nothing, while plain Show, Dismiss
 * and ShowToast throw NotImplementedException, so callers can use only the status and result
 * members.
 */
using System;

namespace ValreTra.FarmManager.UI
{
    public class DummyHud : IHud
    {
        public void Show(bool allowInteraction = false)
        {
            throw new NotImplementedException();
        }

        public void Show(string status, bool allowInteraction = false)
        {
            return;
        }

        public void Dismiss(Action action = null)
        {
            throw new NotImplementedException();
        }

        public void DismissWithSuccess(string message, Action action = null)
        {
            return;
        }

        public void DismissWithError(string message, Action action = null)
        {
            return;
        }

        public void ShowToast(string message, bool allowInteraction = false)
        {
            throw new NotImplementedException();
        }
    }
}
