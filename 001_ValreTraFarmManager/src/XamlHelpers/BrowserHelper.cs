using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.XamlHelpers
{
    public class BrowserHelper
    {
        /// <summary>
        /// Lets XAML bind an HTML string to a WebBrowser, whose content cannot otherwise be bound.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached("Html", typeof(string), typeof(BrowserHelper), new FrameworkPropertyMetadata(OnHtmlChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetHtml(WebBrowser d)
        {
            return (string)d.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser d, string value)
        {
            d.SetValue(HtmlProperty, value);
        }

        static void OnHtmlChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Every change navigates to the new string, or to a blank page when it is null; targets
            // that are not a WebBrowser are ignored.
            if (dependencyObject is WebBrowser browser)
                browser.NavigateToString((e.NewValue as string) ?? " ");
        }
    }
}
