using System;
using System.Globalization;
using System.Windows.Data;

namespace ValreTra.FarmManager.Converters
{
    /// <summary>
    /// The height a dialog may take from the height it is shown in: a share of it, 0.9 unless the parameter gives
    /// another (e.g. "0.75"). A value that isn't a number gives no value to the binding.
    /// </summary>
    public class DialogHeightConverter : IValueConverter
    {
        private const double DefaultShare = 0.9;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double height) || double.IsNaN(height) || double.IsInfinity(height))
            {
                return Binding.DoNothing;
            }

            var share = DefaultShare;
            if (parameter != null && double.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var given) && given > 0)
            {
                share = given;
            }

            return Math.Max(0, height * share);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
