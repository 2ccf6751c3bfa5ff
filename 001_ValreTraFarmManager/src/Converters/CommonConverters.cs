/*
 * WPF binding converters for numbers: decimal to double, a minute count shown as hours and
 * minutes, a minute count carried as a DateTime's time of day, and a weight value formatted in a
 * chosen unit. The time-text and weight ConvertBack methods return the incoming value unchanged.
 */
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValreTra.FarmManager.Converters
{
    internal class DecimalToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed decimal unboxes through as decimal?, while any other type, including a
            // double, yields null.
            decimal? inputValue = value as decimal?;
            if (inputValue != null)
            {
               return (double)(decimal)inputValue;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Turns a double back into decimal; a double outside decimal's range makes this cast
            // throw OverflowException.
            double? inputValue = value as double?;
            if (inputValue != null)
            {
                return (decimal)inputValue;
            }
            
            return null;
        }
    }

    public class TimeConverterWithValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? input = null;
            if (value is int)
            {
                input = (int)value;
            }
            else if (value is int?)
            {
                input = (int?)value;
            }

            // Null or non-int input counts as zero minutes and shows "00:00". Hours come from
            // TotalHours and are not wrapped at 24, so 125 gives "02:05" and 1500 gives "25:00".
            var time = TimeSpan.FromMinutes(input ?? 0);
            return string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);


        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public class MinutesToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Minutes are added to DateTime.MinValue, so 90 gives 01:30 on the first day. Anything
            // other than a boxed int returns DateTime.MinValue itself.
            var result = DateTime.MinValue;

            if (value != null && value is int)
            {
                result = result.AddMinutes((int)value);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int result = 0;


            if (value is DateTime)
            {
                // Only the time of day is read back, so whole days drop out: 1500 minutes converts
                // to 01:00 on the second day and back to 60.
                result = (int)((DateTime)value).TimeOfDay.TotalMinutes;
            }

            return result;
        }
    }

    public class WeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter falls back to the configured unit; a parameter of any type other
            // than WeightUnit makes this cast throw.
            var targetunit = ((WeightUnit?)parameter) ?? FarmConfiguration.WeightUnit;

            // A float, boxed from float?, is formatted without unit conversion and without the
            // target unit.
            if (value is float?)
                return ((float?)value).ToWeightString();

            if (value is decimal)
            {
                // Decimal and double values go through ToLb only when the unit is Lb, and through
                // ToKg for every other unit. Any other value type returns null.
                if (targetunit != WeightUnit.Lb)
                    return ((decimal)value).ToKg().ToWeightString(targetunit);
                else
                    return ((decimal)value).ToLb().ToWeightString(targetunit);
            }
            if (value is double)
            {
                if (targetunit != WeightUnit.Lb)
                    return ((double)value).ToKg().ToWeightString(targetunit);
                else
                    return ((double)value).ToLb().ToWeightString(targetunit);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
