using System;
using System.Globalization;
using System.Windows.Data;

namespace ValreTra.FarmManager.Converters
{
    /// <summary>
    /// Binds a group of radio buttons to one number: a button is checked when the number equals its parameter, and
    /// checking it sets the number to the parameter.
    /// </summary>
    public class RadioToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null &&
                   System.Convert.ToInt32(value, CultureInfo.InvariantCulture) == ParameterValue(parameter);
        }

        /// <summary>
        /// Only a button being checked changes the number; one being unchecked leaves it.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool isChecked && isChecked && parameter != null)
            {
                return ParameterValue(parameter);
            }

            return Binding.DoNothing;
        }

        private static int ParameterValue(object parameter)
        {
            return System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
        }
    }
}
