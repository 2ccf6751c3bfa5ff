/*
 * Formats DateTime values as strings and returns null for DateTime.MinValue, which each method
 * treats as no date; the other methods use the current culture's short time, short date and long
 * date patterns.
 */
using System;
using System.Globalization;

namespace ValreTra.FarmManager
{
    /// <summary>
    /// Provides extension methods to the <see cref="DateTime"/>class.
    /// </summary>
    public static class DateExtensions
    {
        public static string ToISO8601DateTimeString(this DateTime date)
        {
            if (date == DateTime.MinValue)
                return null;

            // Carries no offset or fractional seconds; HH gives a 24-hour hour.
            return date.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// A plain date.ToShortTimeString() call picks DateTime's own instance method over this
        /// extension, which runs only when called through DateExtensions directly; the same holds
        /// for the two date methods below.
        /// </summary>
        public static string ToShortTimeString(this DateTime date)
        {
            if (date == DateTime.MinValue)
                return null;

            return date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
        }

        public static string ToShortDateString(this DateTime date)
        {
            if (date == DateTime.MinValue)
                return null;

            return date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public static string ToLongDateString(this DateTime date)
        {
            if (date == DateTime.MinValue)
                return null;

            return date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern);
        }
    }
}
