/*
 * Common base for screens. It resolves the shell window when it is built, raises DidShow from Show
 * and DidClose on closing, and fetches the message HUD only when it is first needed.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Converters;
using ValreTra.FarmManager.Infrastructure;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.UI
{
    public abstract class ViewModelBase : Screen, IView
    {
        protected readonly IShellWindow shell;
        public static DialogHeightConverter HeightConverter;

        static ViewModelBase()
        {
            HeightConverter = new DialogHeightConverter();
        }

        protected ViewModelBase()
        {
            // Every subclass constructor resolves IShellWindow here, so the container must be
            // configured before any view model is created.
            shell = Container.Current.Resolve<IShellWindow>();
        }

        public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken = default)
        {
            // DidClose fires whenever the close check runs, even when base.CanCloseAsync returns
            // false and the screen stays open.
            var b = await base.CanCloseAsync(cancellationToken);
            OnDidClose();

            return b;
        }

        public virtual void Show()
        {
            OnDidShow();
        }

        public virtual async Task CloseAsync()
        {
            // Under a NavigationController the screen is deactivated and closed through its
            // parent; otherwise DidClose is raised and nothing else is torn down.
            if (Parent is NavigationController controller)
            {
                await controller.DeactivateItemAsync(this, true, CancellationToken.None);
            }
            else
            {
                OnDidClose();
            }
        }

        public virtual void Close()
        {
            // Blocks the calling thread until CloseAsync finishes.
            CloseAsync().GetAwaiter().GetResult();
        }

        public event EventHandler DidShow;
        public void OnDidShow()
        {
            DidShow?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DidClose;
        public void OnDidClose()
        {
            DidClose?.Invoke(this, EventArgs.Empty);
        }

        protected IMessageHud MessageHud
        {
            // The cast gives null when the registered HUD is not an IMessageHud; a null result is
            // not cached, so each later access asks the locator again.
            get { return messageHud ?? (messageHud = ServiceLocator.Current.GetInstance<IHud>() as IMessageHud); }
        }

        /// <summary>
        /// Pops back from contents until it matches *this*
        /// </summary>
        public void PopBackToView()
        {
            if (shell is IWpfWindow window)
                window.ContentPopBackToView(this);
        }

        public virtual string Title { get; private set; }

        private IMessageHud messageHud;
    }
}
