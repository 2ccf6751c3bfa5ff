/*
 * Formats DateTimeOffset values as ISO 8601 date, time or combined strings and truncates them to
 * the minute; DateTimeOffset.MinValue and nullables without a value yield null, and each nullable
 * overload delegates to its non-nullable counterpart.
 */
using System;

namespace ValreTra.FarmManager
{
    public static class DateTimeOffsetExtensions
    {
        public static string ToISO8601DateTimeString(this DateTimeOffset offset)
        {
            if (offset == DateTimeOffset.MinValue)
                return null;

            // fff adds milliseconds and zzz adds the offset as signed hours and minutes, such as
            // +02:00.
            return offset.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        public static string ToISO8601DateTimeString(this DateTimeOffset? offset)
        {
            // A present value still goes through the non-nullable overload, so MinValue also
            // returns null.
            if (!offset.HasValue || 
                !offset.HasValue)
                return null;

            return ToISO8601DateTimeString(offset.Value);
        }

        public static string ToISO8601DateString(this DateTimeOffset offset)
        {
            if (offset == DateTimeOffset.MinValue)
                return null;

            return offset.ToString("yyyy-MM-dd");
        }

        public static string ToISO8601DateString(this DateTimeOffset? offset)
        {
            if (!offset.HasValue ||
                !offset.HasValue)
                return null;

            return ToISO8601DateString(offset.Value);
        }

        public static string ToISO8601TimeString(this DateTimeOffset offset)
        {
            if (offset == DateTimeOffset.MinValue)
                return null;

            return offset.ToString("HH:mm:ss.fffzzz");
        }

        public static string ToISO8601TimeString(this DateTimeOffset? offset)
        {
            if (!offset.HasValue ||
                !offset.HasValue)
                return null;

            return ToISO8601TimeString(offset.Value);
        }

        /// <summary>
        /// Keeps year through minute and the offset, dropping seconds and all fractions:
        /// 10:15:42.500 at +01:00 becomes 10:15:00 at +01:00.
        /// </summary>
        public static DateTimeOffset AccurateToMinute(this DateTimeOffset offset)
        {
            return new(offset.Year,
                       offset.Month,
                       offset.Day, 
                       offset.Hour, 
                       offset.Minute, 
                       0, 
                       offset.Offset);
        }
    }
}
