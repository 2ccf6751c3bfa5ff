// Stand-in for the WPF platform part of Caliburn.Micro (not served by any package registry here): binding a view
// to its view model, with the naming conventions the app's views rely on.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Makes the view model the view's DataContext, attaches the view to it (IViewAware) and binds each element
    /// named in the view's markup (x:Name) to the view model member of the same name:
    /// a button to a parameterless method, run on Click on the view model last bound (a returned Task is awaited), enabled by a Can{Name}
    /// property when there is one; otherwise to a property: a toggle button's IsChecked, a text box's Text (as
    /// typed), a text block's Text, a date picker's SelectedDate, an items control's ItemsSource (a selector's
    /// SelectedItem also to Selected{singular name}, e.g. Houses and SelectedHouse), a content control's
    /// View.Model. A property the markup already binds, or an element the markup already binds to the same-named
    /// member, is left as it is.
    /// </summary>
    public static class ViewModelBinder
    {
        /// <summary>
        /// The view model a bound button's method runs on; the button's Click is attached once, when it is first set.
        /// </summary>
        private static readonly DependencyProperty TargetProperty =
            DependencyProperty.RegisterAttached("Target", typeof(object), typeof(ViewModelBinder));

        public static void Bind(object viewModel, DependencyObject view)
        {
            if (view is FrameworkElement root)
            {
                root.DataContext = viewModel;
            }

            (viewModel as IViewAware)?.AttachView(view);

            if (!(NameScope.GetNameScope(view) is IEnumerable<KeyValuePair<string, object>> names))
            {
                return;
            }

            foreach (var named in names.ToList())
            {
                if (named.Value is FrameworkElement element && element != view)
                {
                    BindElement(viewModel, named.Key, element);
                }
            }
        }

        private static void BindElement(object viewModel, string name, FrameworkElement element)
        {
            var type = viewModel.GetType();
            if (element is ButtonBase button && !(element is ToggleButton))
            {
                var method = FindAction(type, name);
                if (method != null)
                {
                    var attached = button.ReadLocalValue(TargetProperty) != DependencyProperty.UnsetValue;
                    button.SetValue(TargetProperty, viewModel);
                    if (!attached)
                    {
                        button.Click += async (s, e) => await Click(button, name);
                    }

                    if (type.GetProperties().Any(p => p.Name == "Can" + name))
                    {
                        SetBinding(element, UIElement.IsEnabledProperty, "Can" + name, BindingMode.OneWay);
                    }
                }

                return;
            }

            var property = type.GetProperties().FirstOrDefault(p => p.Name == name);
            if (property == null || IsBoundTo(element, name))
            {
                return;
            }

            var mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay;
            switch (element)
            {
                case ToggleButton toggle:
                    SetBinding(toggle, ToggleButton.IsCheckedProperty, name, mode);
                    break;
                case TextBox textBox:
                    SetBinding(textBox, TextBox.TextProperty, name, mode);
                    break;
                case TextBlock textBlock:
                    SetBinding(textBlock, TextBlock.TextProperty, name, BindingMode.OneWay);
                    break;
                case DatePicker datePicker:
                    SetBinding(datePicker, DatePicker.SelectedDateProperty, name, mode);
                    break;
                case ItemsControl itemsControl:
                    SetBinding(itemsControl, ItemsControl.ItemsSourceProperty, name, BindingMode.OneWay);
                    var selected = "Selected" + Singular(name);
                    var selectedProperty = type.GetProperties().FirstOrDefault(p => p.Name == selected);
                    if (itemsControl is Selector && selectedProperty != null)
                    {
                        SetBinding(itemsControl, Selector.SelectedItemProperty, selected,
                            selectedProperty.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay);
                    }
                    break;
                case ContentControl contentControl:
                    SetBinding(contentControl, View.ModelProperty, name, BindingMode.OneWay);
                    break;
            }
        }

        /// <summary>
        /// Runs the named method on the view model the button was last bound to (a view shown again is bound to
        /// the view model it now shows), if its Can{Name} guard allows.
        /// </summary>
        private static async Task Click(ButtonBase button, string name)
        {
            var target = button.GetValue(TargetProperty);
            var method = target == null ? null : FindAction(target.GetType(), name);
            var guard = method == null ? null : target.GetType().GetProperties().FirstOrDefault(p => p.Name == "Can" + name);
            if (method != null && !(guard?.GetValue(target) is false) && Invoke(target, method) is Task task)
            {
                await task;
            }
        }

        private static MethodInfo FindAction(System.Type type, string name)
        {
            return type.GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
        }

        private static object Invoke(object target, MethodInfo method)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty property, string path, BindingMode mode)
        {
            if (BindingOperations.IsDataBound(element, property))
            {
                return;
            }

            element.SetBinding(property, new Binding(path) { Mode = mode, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Whether the markup already binds some property of the element to the path.
        /// </summary>
        private static bool IsBoundTo(DependencyObject element, string path)
        {
            var values = element.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                if (BindingOperations.GetBinding(element, values.Current.Property)?.Path?.Path == path)
                {
                    return true;
                }
            }

            return false;
        }

        private static string Singular(string name)
        {
            if (name.EndsWith("ies"))
            {
                return name.Substring(0, name.Length - 3) + "y";
            }

            return name.EndsWith("s") ? name.Substring(0, name.Length - 1) : name;
        }
    }
}
