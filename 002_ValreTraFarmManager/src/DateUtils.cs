/*
 * Turns short date expressions into dates relative to a fallback date, and also tries a fixed list
 * of exact date formats. ParseDate upper-cases the input and cuts it into segments that each begin
 * at a '+' or '-'. ExecuteDateFunction applies each segment in turn to a running date and empties
 * the shared segment string after each step. A segment is a weekday name, T for today, a typed
 * date, or a signed offset in days, months or years. Any exception makes ParseDate return the
 * fallback date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValreTra.FarmManager
{
    public static class DateUtils
    {
        /// <summary>
        /// Example: "1503-1M" first sets 15 March of the fallback's year, then "-1M" moves it back
        /// one month.
        /// </summary>
        public static DateTime ParseDate(DateTime fallbackDate, string dateString)
        {
            string text = dateString.ToUpper();
            DateTime newDate = fallbackDate;
            string dateFunction = string.Empty;
            try
            {
                for (int i = 0; i < text.Length; i++)
                {
                    // A sign closes the previous segment, so that segment is applied first; the
                    // sign then stays at the front of the new segment.
                    if (text[i] == '+' || text[i] == '-')
                    {
                        if (dateFunction != string.Empty)
                            ExecuteDateFunction(fallbackDate, ref newDate, text, ref dateFunction);
                    }
                    dateFunction += text[i].ToString();
                }

                if (dateFunction != string.Empty)
                    ExecuteDateFunction(fallbackDate, ref newDate, text, ref dateFunction);
            }
            catch
            {
                // Any failure, such as a year offset applied to 29 February, discards every step
                // already taken.
                return fallbackDate;
            }

            return newDate;
        }

        /// <summary>
        /// oldDate is the fallback, and it only supplies defaults here.
        /// </summary>
        private static void ExecuteDateFunction(DateTime oldDate, ref DateTime newDate, string text, ref string dateFunction)
        {
            bool isDays = false;
            bool isMonths = false;
            bool isYear = false;
            int day, year = oldDate.Year, month = oldDate.Month, dayyear = oldDate.Day;

            // Weekday names are checked first and may appear anywhere in the segment.
            foreach (string dayName in Enum.GetNames(typeof(DayOperator)))
            {
                DayOperator dayOfWeek = (DayOperator)Enum.Parse(typeof(DayOperator), dayName);
                if (TryDayFunction(ref newDate, ref dateFunction, dayOfWeek))
                    return;
            }

            // Only the exact segment "T" means today.
            if (dateFunction == "T")
            {
                newDate = DateTime.Now.Date;
                dateFunction = "";
                return;
            }

            // An unsigned segment can only be the first one, so it is read as a typed date.
            if (dateFunction.IndexOf("+") == -1 && dateFunction.IndexOf("-") == -1)
            {
                FormatInputDate(oldDate, ref newDate, dateFunction);
                dateFunction = "";
                return;
            }
            // A unit check trims the last character when the letter appears anywhere, so the unit
            // letter must come last: "+2M" leaves "+2".
            isMonths = CheckForOperator(ref dateFunction, "M");
            isYear = CheckForOperator(ref dateFunction, "Y");
            isDays = CheckForOperator(ref dateFunction, "D");

            if (!isMonths && !isYear)
                isDays = true;

            // TryParse keeps the sign, so "-3" gives -3. AddDays and AddMonths clamp the day to
            // the month's length; years change only the year number.
            if (int.TryParse(dateFunction, out day))
            {
                if (isDays)
                    newDate = newDate.AddDays(day);

                if (isMonths)
                    newDate = newDate.AddMonths(day);

                year = newDate.Year;
                month = newDate.Month;
                dayyear = newDate.Day;

                if (isYear)
                    year = year + day;
            }

            // If the number didn't parse, year, month and day still hold the fallback's values, so
            // the running date resets to the fallback date.
            newDate = new DateTime(year, month, dayyear);
            dateFunction = "";
        }

        private static bool CheckForOperator(ref string dateFunction, string oper)
        {
            bool isOperator = dateFunction.IndexOf(oper) > -1;
            if (isOperator)
                dateFunction = dateFunction.Substring(0, dateFunction.Length - 1);

            return isOperator;
        }

        private static bool TryDayFunction(ref DateTime newDate, ref string dateFunction, DayOperator day)
        {
            bool isDay = dateFunction.IndexOf(day.ToString()) > -1;
            if (isDay)
            {
                // The L prefix is read only from the segment's first character.
                bool isLastWeek = dateFunction.Substring(0, 1) == "L";
                GetDayByNumber(ref newDate, isLastWeek, (int)day);
                dateFunction = "";
            }
            return isDay;
        }

        /// <summary>
        /// Steps one day at a time until the weekday number matches. Forward search returns the
        /// start date itself when it already has that weekday. With lastWeek it first steps back
        /// one day, so the result falls strictly before the start date.
        /// </summary>
        private static void GetDayByNumber(ref DateTime newDate, bool lastWeek, int dayNumber)
        {
            if (lastWeek)
                newDate = newDate.AddDays(-1);

            while ((int)newDate.DayOfWeek != dayNumber)
            {
                if (lastWeek)
                    newDate = newDate.AddDays(-1);
                else
                    newDate = newDate.AddDays(1);
            }
        }

        /// <summary>
        /// Digits are read as DDMMYY or DDMMYYYY: "150324" gives 15 March 2024, while "15" sets
        /// only the day.
        /// </summary>
        private static void FormatInputDate(DateTime oldDate, ref DateTime newDate, string text)
        {
            int number;
            if (int.TryParse(text, out number))
            {
                int day, month, year;
                year = oldDate.Year;
                month = oldDate.Month;
                day = oldDate.Day;
                if (text.Length >= 2)
                {
                    int.TryParse(text.Substring(0, 2), out day);
                    if (text.Length > 2)
                    {
                        int.TryParse(text.Substring(2, Math.Min(2, text.Length - 2)), out month);
                        if (text.Length > 4)
                            int.TryParse(text.Substring(4, text.Length - 4), out year);

                        // Years under four digits are widened: below 31 go into the 2000s, others
                        // into the 1900s, so "85" becomes 1985.
                        if (year.ToString().Length < 4)
                        {
                            if (year < 31)
                                year += 2000;
                            else
                                year += 1900;
                        }
                    }
                }
                try
                {
                    newDate = new DateTime(year, month, day);
                }
                catch
                {
                    // Impossible parts, such as month 0 from "150", fall back to oldDate.
                    newDate = oldDate;
                }
            }
            else
            {
                // Text with separators goes to DateTime.TryParse under the current culture.
                if (!DateTime.TryParse(text, out newDate))
                    newDate = oldDate;
            }
        }

        public static bool TryDateFormats(string dateString, out DateTime parsedDate)
        {
            parsedDate = new DateTime();
            var formats = new List<string>();
            formats.Add("yyyy-MM-dd");
            formats.Add("yyyy/MM/dd");
            formats.Add("dd/MM/yyyy");
            formats.Add("dd-MM-yyyy");

            // The first exact invariant-culture match wins; on failure parsedDate is DateTime's
            // default.
            foreach (string format in formats)
            {
                if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Values follow System.DayOfWeek numbering, with Sunday as 0, which GetDayByNumber
        /// compares against.
        /// </summary>
        private enum DayOperator
        {
            SUN = 0,
            MON = 1,
            TUE = 2,
            WED = 3,
            THU = 4,
            FRI = 5,
            SAT = 6,
        }
    }
}
