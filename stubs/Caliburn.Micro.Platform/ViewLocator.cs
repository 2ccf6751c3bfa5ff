// Stand-in for the WPF platform part of Caliburn.Micro (not served by any package registry here): finding the
// view of a view model, and the View.Model attached property that shows a view model in a ContentControl.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds a view model's view by name: X.YViewModel is shown by X.YView from the same assembly; when there is
    /// none, the base types are tried. The view comes from IoC, or is made with its default constructor when IoC
    /// can't give it or gives an instance already shown elsewhere.
    /// </summary>
    public static class ViewLocator
    {
        public static UIElement LocateForModel(object model)
        {
            for (var type = model.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                // A generic view model (XViewModel`1[[...]]) is shown by the view named without its generic part.
                var name = type.IsGenericType ? type.GetGenericTypeDefinition().FullName.Split('`')[0] : type.FullName;
                if (name == null || !name.EndsWith("ViewModel"))
                {
                    continue;
                }

                var viewType = type.Assembly.GetType(name.Substring(0, name.Length - "Model".Length));
                if (viewType != null && typeof(UIElement).IsAssignableFrom(viewType))
                {
                    return GetView(viewType);
                }
            }

            return new TextBlock { Text = "Cannot find view for " + model.GetType() };
        }

        private static UIElement GetView(Type viewType)
        {
            UIElement view = null;
            try
            {
                view = IoC.GetInstance(viewType, null) as UIElement;
            }
            catch (Exception)
            {
            }

            var inUse = view is FrameworkElement element && (element.Parent != null || VisualTreeHelper.GetParent(element) != null);
            if (view == null || inUse)
            {
                view = (UIElement)Activator.CreateInstance(viewType);
            }

            return view;
        }
    }

    /// <summary>
    /// Setting View.Model on a ContentControl shows the model's view, bound to the model, as its content.
    /// </summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);
        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContentControl host))
            {
                return;
            }

            host.Content = null;
            if (e.NewValue == null)
            {
                return;
            }

            var view = ViewLocator.LocateForModel(e.NewValue);
            ViewModelBinder.Bind(e.NewValue, view);
            host.Content = view;
        }
    }
}
