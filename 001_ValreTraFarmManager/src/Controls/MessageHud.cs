/*
 * Shows a status overlay in the shell window's modal area and closes it on a timer. Every call
 * works on one static view model, so a later message replaces an earlier one. Dismiss methods and
 * toasts set the text and icon, then start a one-shot timer whose tick closes the modal and then
 * runs the caller's optional follow-up action.
 */
using System;
using System.Windows.Threading;
using Caliburn.Micro;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Controls
{
    public class MessageHud : PropertyChangedBase, IMessageHud, IHud
    {
        private DispatcherTimer closeTimer;
        private Action postCloseAction;
        private DateTime shownTime;
        /// <summary>
        /// Shared by all MessageHud instances and created on the first read of HudView.
        /// </summary>
        private static MessageHudViewModel hudView;
        public static IShellWindow ShellWindow => ServiceLocator.Current.GetInstance<IShellWindow>();

        public static MessageHudViewModel HudView => hudView ?? (hudView = new MessageHudViewModel());

        public void Dismiss(Action action = null)
        {
            // A zero delay still closes through the timer, so the action runs after the modal is
            // closed, not during this call.
            SetupDismissHud(action, 0);
        }

        /// <summary>
        /// For a call with two arguments, C# prefers this overload over the one with a delay
        /// parameter, so DismissWithError(msg, action) closes after 2 seconds, while
        /// DismissWithError(msg, action, 5) closes after 5.
        /// </summary>
        public void DismissWithError(string message, Action action = null)
        {
            HudView.SetMessage(message, HudIcon.Cross);
            SetupDismissHud(action, 2);
        }

        public void DismissWithSuccess(string message, Action action = null)
        {
            HudView.SetMessage(message, HudIcon.Tick);
            SetupDismissHud(action, 2);
        }

        public void Show(bool allowInteraction)
        {
            ShellWindow.ShowInModal(HudView, true);
            shownTime = DateTime.Now;
        }

        public void Show(string message, bool allowInteraction)
        {
            HudView.SetMessage(message, HudIcon.Spinner);
            ShellWindow.ShowInModal(HudView, true);
            shownTime = DateTime.Now;
        }

        public void ShowToast(string message, bool allowInteration)
        {
            HudView.SetMessage(message, HudIcon.None);
            ShellWindow.ShowInModal(HudView, true);
            SetupDismissHud(null, 3);
        }

        public void Show(string message)
        {
            HudView.SetMessage(message, HudIcon.Spinner);
            ShellWindow.ShowInModal(HudView, true);
            shownTime = DateTime.Now;
        }

        public void DismissWithSuccess(string message, Action closeAction, int delay = 1)
        {
            HudView.SetMessage(message, HudIcon.Tick);
            SetupDismissHud(closeAction, delay);
        }

        public void DismissWithError(string message, Action closeAction, int delay = 1)
        {
            HudView.SetMessage(message, HudIcon.Cross);
            SetupDismissHud(closeAction, delay);
        }

        /// <summary>
        /// A pending timer is detached first, so only the newest dismissal fires, and its earlier
        /// post-close action is overwritten and never runs.
        /// </summary>
        private void SetupDismissHud(Action closeAction, int delay)
        {
            postCloseAction = closeAction;
            if (closeTimer != null)
            {
                closeTimer.Tick -= CloseTimerOnTick;
                closeTimer.Stop();
                closeTimer = null;
            }
            // The interval is in whole seconds, so a delay of 3 gives 3 s. Ticks run at
            // ContextIdle priority on the calling thread's dispatcher.
            closeTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher.CurrentDispatcher) { Interval = new TimeSpan(0, 0, delay) };
            closeTimer.Tick += CloseTimerOnTick;
            closeTimer.Start();
        }

        private void CloseTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Clearing the timer first makes it fire only once.
            closeTimer.Tick -= CloseTimerOnTick;
            closeTimer.Stop();
            closeTimer = null;
            ShellWindow.CloseModalView(true);
            if (postCloseAction != null)
            {
                postCloseAction();
                postCloseAction = null;
            }
        }

        public void ShowToast(string message, int delay = 3)
        {
            HudView.SetMessage(message, HudIcon.None);
            ShellWindow.ShowInModal(HudView, true);
            SetupDismissHud(null, delay);
        }
    }
}
