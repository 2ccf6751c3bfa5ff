using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.XamlHelpers {
    /// <summary>
    /// Attached properties that let a PasswordBox's Password take part in data binding through
    /// BoundPassword, which can be bound. Setting BindPassword to true turns the link on; the box's
    /// own Password property cannot be bound directly.
    /// </summary>
    public static class PasswordBoxAssistant {
        private static readonly DependencyProperty BindPasswordProperty = DependencyProperty.RegisterAttached(
            "BindPassword", typeof(bool), typeof(PasswordBoxAssistant),
            new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// BoundPassword holds the password text that bindings see. It starts as an empty string,
        /// not null.
        /// </summary>
        private static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(
            "BoundPassword", typeof(string), typeof(PasswordBoxAssistant),
            new FrameworkPropertyMetadata(string.Empty, OnBoundPasswordChanged));

        /// <summary>
        /// This flag is true only while HandlePasswordChanged is copying the box's text into
        /// BoundPassword.
        /// </summary>
        private static readonly DependencyProperty UpdatingPasswordProperty = DependencyProperty.RegisterAttached(
            "UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant));

        /// <summary>
        /// Pushes a new BoundPassword value into the box. The handler is detached for the whole
        /// update so that setting Password does not fire PasswordChanged and loop back into
        /// BoundPassword.
        /// </summary>
        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            PasswordBox box = d as PasswordBox;

            // only handle this event when the property is attached to a PasswordBox
            // and when the BindPassword attached property has been set to true
            if (d == null || !GetBindPassword(d)) {
                return;
            }

            // avoid recursive updating by ignoring the box's changed event
            box.PasswordChanged -= HandlePasswordChanged;

            string newPassword = (string)e.NewValue;

            // When the change came from the box itself, the text already matches. Writing it back
            // would reset the box's content and its caret while the user types.
            if (!GetUpdatingPassword(box)) {
                box.Password = newPassword;
            }

            // now, reattach the handler
            box.PasswordChanged += HandlePasswordChanged;
        }

        /// <summary>
        /// Keeps at most one PasswordChanged subscription per box. The old handler is removed
        /// before any new one is added, so toggling BindPassword never leaves a duplicate or stale
        /// handler behind.
        /// </summary>
        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e) {
            // when the BindPassword attached property is set on a PasswordBox,
            // start listening to its PasswordChanged event

            PasswordBox box = dp as PasswordBox;

            if (box == null) {
                return;
            }

            bool wasBound = (bool)e.OldValue;
            bool needToBind = (bool)e.NewValue;

            if (wasBound) {
                box.PasswordChanged -= HandlePasswordChanged;
            }

            if (needToBind) {
                box.PasswordChanged += HandlePasswordChanged;
            }
        }

        /// <summary>
        /// Copies what the user typed into BoundPassword. The flag stays set around the write so
        /// OnBoundPasswordChanged does not write the same text back into the box.
        /// </summary>
        private static void HandlePasswordChanged(object sender, RoutedEventArgs e) {
            PasswordBox box = sender as PasswordBox;

            // set a flag to indicate that we're updating the password
            SetUpdatingPassword(box, true);
            // push the new password into the BoundPassword property
            SetBoundPassword(box, box.Password);
            // The flag must be cleared again, or later changes made from the view model would
            // never reach the box.
            SetUpdatingPassword(box, false);
        }

        public static void SetBindPassword(DependencyObject dp, bool value) {
            dp.SetValue(BindPasswordProperty, value);
        }

        public static bool GetBindPassword(DependencyObject dp) {
            return (bool)dp.GetValue(BindPasswordProperty);
        }

        public static string GetBoundPassword(DependencyObject dp) {
            return (string)dp.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject dp, string value) {
            dp.SetValue(BoundPasswordProperty, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp) {
            return (bool)dp.GetValue(UpdatingPasswordProperty);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value) {
            dp.SetValue(UpdatingPasswordProperty, value);
        }
    }
}
