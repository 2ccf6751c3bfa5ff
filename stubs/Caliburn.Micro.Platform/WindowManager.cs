// Stand-in for the WPF platform part of Caliburn.Micro (not served by any package registry here): the window
// manager. Only the members the app uses.
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        Task ShowWindowAsync(object rootModel);
    }

    /// <summary>
    /// Shows a view model in a window: its view if that is a Window, else a new window around the view. The view
    /// model is activated before the window shows, asked through IGuardClose before the window closes, and
    /// deactivated (closed) after it has closed.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public async Task ShowWindowAsync(object rootModel)
        {
            var view = ViewLocator.LocateForModel(rootModel);
            ViewModelBinder.Bind(rootModel, view);

            var window = view as Window;
            if (window == null)
            {
                window = new Window { Content = view, DataContext = rootModel, SizeToContent = SizeToContent.WidthAndHeight };
            }

            // The title follows DisplayName unless the view sets one.
            if (rootModel is IHaveDisplayName && string.IsNullOrEmpty(window.Title)
                && !BindingOperations.IsDataBound(window, Window.TitleProperty))
            {
                window.SetBinding(Window.TitleProperty, "DisplayName");
            }

            var closeAllowed = false;
            window.Closing += async (s, e) =>
            {
                if (closeAllowed || !(rootModel is IGuardClose guard))
                {
                    return;
                }

                var canClose = guard.CanCloseAsync(CancellationToken.None);
                if (canClose.IsCompleted)
                {
                    e.Cancel = !canClose.GetAwaiter().GetResult();
                    return;
                }

                // The guard answers later: close again once it allows it.
                e.Cancel = true;
                if (await canClose)
                {
                    closeAllowed = true;
                    window.Close();
                }
            };
            window.Closed += async (s, e) =>
            {
                if (rootModel is IDeactivate deactivate)
                {
                    await deactivate.DeactivateAsync(true);
                }
            };

            if (rootModel is IActivate activate)
            {
                await activate.ActivateAsync();
            }

            window.Show();
        }
    }
}
