/*
 * Shows a message box with text, caption, buttons, image, default result and a context, returning
 * the chosen result.
 */
namespace ValreTra.FarmManager.UI
{
    using System.Windows;

    public interface IMessageBox
    {
        MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, IMessageBoxContext context);

        IMessageBoxContext Context { get; }
    }
}
