using System.Windows;
using Caliburn.Micro;

using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.UI
{
    /// <summary>
    /// Every overload funnels into the last one. Omitted arguments default to a null caption, an OK
    /// button, no icon, MessageBoxResult.None as the default result and a null context.
    /// </summary>
    public static class ShellExtensions
    {
        /// <summary>
        ///     Shows a message box.
        /// </summary>        
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, IMessageBoxContext context)
        {
            // The caption is null here, so the message box decides what title to show.
            return MessageBoxShow(instance, text, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, context);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>        
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text)
        {
            // Neither a caption nor a context is passed; both reach IMessageBox.Show as null.
            return MessageBoxShow(instance, text, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, IMessageBoxContext context)
        {
            return MessageBoxShow(instance, text, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, context);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption)
        {
            return MessageBoxShow(instance, text, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, MessageBoxButton buttons, IMessageBoxContext context)
        {
            // The icon defaults to None and the default result to MessageBoxResult.None.
            return MessageBoxShow(instance, text, caption, buttons, MessageBoxImage.None, MessageBoxResult.None, context);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, MessageBoxButton buttons)
        {
            return MessageBoxShow(instance, text, caption, buttons, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, MessageBoxButton buttons, MessageBoxImage icon, IMessageBoxContext context)
        {
            return MessageBoxShow(instance, text, caption, buttons, icon, MessageBoxResult.None, context);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return MessageBoxShow(instance, text, caption, buttons, icon, MessageBoxResult.None);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // Overloads without a context end up here and pass null for it.
            return MessageBoxShow(instance, text, caption, buttons, icon, defaultResult, null);
        }

        /// <summary>
        ///     Shows a message box.
        /// </summary>
        /// <returns>
        ///     A <see cref="MessageBoxResult"/> indicating how the dialog was closed.
        /// </returns>
        public static MessageBoxResult MessageBoxShow(this IScreen instance, string text, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, IMessageBoxContext context)
        {
            // IMessageBox is resolved from the service locator on every call and is not cached, so
            // it must be registered before any screen shows a message. The instance argument is
            // never read; it only lets the method be called on a screen, and the call blocks until
            // Show returns.
            return ServiceLocator.Current.GetInstance<IMessageBox>()
                .Show(text, caption, buttons, icon, defaultResult, context);
        }
    }
}
