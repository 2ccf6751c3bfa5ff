/*
 * Extension methods that convert and format farm figures. Weight and price conversions, and the
 * shorter formatting overloads, read the unit and currency from FarmConfiguration on each call.
 * Currency text goes through Locale.Current. The class also formats durations in minutes and
 * computes pay for a work type with optional overtime.
 */
using System;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;

namespace ValreTra.FarmManager
{
    public static class WeightExtensions
    {
        const string Format = "{0:N2} {1}";
        public static readonly decimal LbsInKg = 2.20462m;
        const double lbsInKgDouble = 2.20462;

        /// <summary>
        /// The value is taken to be in the configured unit: with Kg it is returned as is; otherwise
        /// it is read as pounds, so 10 becomes about 4.536.
        /// </summary>
        public static decimal ToKg(this decimal weight)
        {
            if (FarmConfiguration.WeightUnit == WeightUnit.Kg)
                return weight;
            return weight / LbsInKg;
        }

        /// <summary>
        /// With Kg configured, 10 becomes 22.0462.
        /// </summary>
        public static decimal ToLb(this decimal weight)
        {
            if (FarmConfiguration.WeightUnit == WeightUnit.Lb)
                return weight;
            return weight * LbsInKg;
        }

        public static double ToKg(this double weight)
        {
            if (FarmConfiguration.WeightUnit == WeightUnit.Kg)
                return weight;
            return weight / lbsInKgDouble;
        }

        public static double ToLb(this double weight)
        {
            if (FarmConfiguration.WeightUnit == WeightUnit.Lb)
                return weight;
            return weight * lbsInKgDouble;
        }

        /// <summary>
        /// Prices convert the opposite way to weights: 1.00 per lb becomes 2.20462 per kg.
        /// </summary>
        public static decimal ToKgPrice(this decimal price)
        {
            if (FarmConfiguration.WeightUnit == WeightUnit.Kg)
                return price;
            return price * LbsInKg;
        }

        public static decimal ToLbPrice(this decimal price)
        {
            if (FarmConfiguration.WeightUnit == WeightUnit.Lb)
                return price;
            return price / LbsInKg;
        }

        public static string ToWeightString(this float weight)
        {
            return weight.ToWeightString(FarmConfiguration.WeightUnit);
        }

        public static string ToWeightString(this double weight)
        {
            return weight.ToWeightString(FarmConfiguration.WeightUnit);
        }

        /// <summary>
        /// Zero gives an empty string. N2 uses the current culture, so 12.5 with Kg gives "12.50
        /// kg" under an English culture.
        /// </summary>
        public static string ToWeightString(this double weight, WeightUnit unit)
        {
            if (weight == 0)
                return string.Empty;

            return string.Format(Format, weight, unit.ToString().ToLower());
        }

        /// <summary>
        /// Null gives an empty string; any other value uses the configured unit.
        /// </summary>
        public static string ToWeightString(this float? weight)
        {
            if (weight == null) return string.Empty;

            return ToWeightString(weight.Value);
        }

        public static string ToWeightString(this float weight, WeightUnit weightUnit)
        {
            if (weight == 0)
                return string.Empty;

            return string.Format(Format, weight, weightUnit.ToString().ToLower());
        }

        public static string ToWeightString(this decimal weight)
        {
            return weight.ToWeightString(FarmConfiguration.WeightUnit);
        }

        /// <summary>
        /// Rounded to two decimals: 90 gives 1.5, 100 gives 1.67.
        /// </summary>
        public static decimal ToHours(this int minutes)
        {
            return Math.Round(minutes / 60m, 2);
        }

        public static string ToWeightString(this decimal weight, WeightUnit weightUnit)
        {
            if (weight == 0m)
                return string.Empty;

            return string.Format(Format, weight,

                                 weightUnit.ToString().ToLower());
        }
        /// <summary>
        /// Only null gives an empty string here; with Kg configured, 0 is formatted as "0.00 kg".
        /// </summary>
        public static string ToWeightString(this decimal? weight)
        {
            if (weight == null) return string.Empty;

            return string.Format(Format, weight, FarmConfiguration.WeightUnit.ToString().ToLower());
        }

        public static string AsPercentage(this decimal weight, decimal totalWeight)
        {
            if (totalWeight > 0)
                return string.Format("{0:N2} %", ToPercentage(weight, totalWeight));

            return string.Empty;
        }

        /// <summary>
        /// Gives val as a percentage of totalVal: 25 of 200 gives 12.5. A total of zero or less
        /// gives 0.
        /// </summary>
        public static decimal ToPercentage(this decimal val, decimal totalVal)
        {
            if (totalVal > 0)
                return (100 / totalVal) * val;

            return 0;
        }

        public static double ToPercentage(this double val, double totalVal)
        {
            if (totalVal > 0)
                return ((double)100 / totalVal) * val;

            return 0;
        }

        /// <summary>
        /// The value is printed as given, without multiplying by 100: 12.5 gives "12.50 %".
        /// </summary>
        public static string ToPercentageString(this float weight)
        {
            return string.Format("{0:N2} %", weight);
        }

        public static string ToPercentageString(this decimal weight)
        {
            return string.Format("{0:N2} %", weight);
        }

        public static string ToCurrencyString(this decimal value)
        {
            return value.ToCurrencyString(FarmConfiguration.Currency);
        }

        /// <summary>
        /// With the default DummyLocale, the currency argument is ignored and the current culture's
        /// symbol is used.
        /// </summary>
        public static string ToCurrencyString(this decimal value, string currency)
        {
            return Locale.Current.Format("{0:C2}", currency, value);
        }

        public static string ToPrintCurrencyString(this decimal value, int decimalplaces = 2)
        {
            if (value == 0m) return string.Empty;

            // decimalplaces builds the format string, so 3 gives "{0:C3}".
            return Locale.Current.Format("{0:C" + decimalplaces + "}", FarmConfiguration.Currency, value);
        }

        public static string ToPrintCurrencyString(this double value, int decimalplaces = 2)
        {
            if (value == 0) return string.Empty;

            return Locale.Current.Format("{0:C" + decimalplaces + "}", FarmConfiguration.Currency, value);
        }

        public static string ToPrintCurrencyString(this decimal? value, int decimalplaces = 2)
        {
            if (!value.HasValue) return string.Empty;

            return value.Value.ToPrintCurrencyString(decimalplaces);
        }

        /// <summary>
        /// Null and zero both give an empty string, since the flag keeps its default.
        /// </summary>
        public static string TimespanToString(this int? minutes)
        {
            if (!minutes.HasValue) return string.Empty;

            return minutes.Value.TimespanToString();
        }

        /// <summary>
        /// Hours don't wrap at a day: 135 gives "02:15" and 1500 gives "25:00".
        /// </summary>
        public static string TimespanToString(this int minutes, bool allwaysReturnString = false)
        {
            if (minutes == 0 && !allwaysReturnString) return string.Empty;

            TimeSpan time = TimeSpan.FromMinutes(minutes);

            return string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);
        }

        public static string ToCurrencyString(this string currency)
        {
            return Currencies.GetSymbol(currency);
        }

        /// <summary>
        /// Maps "S" to GBP and "E" to EUR, ignoring case; any other value, null included, is
        /// returned unchanged.
        /// </summary>
        public static string ToCurrencyCode(this string curr)
        {
            if (string.Equals(curr, "S", StringComparison.OrdinalIgnoreCase))
            {
                curr = "GBP";
            }
            else if (string.Equals(curr, "E", StringComparison.OrdinalIgnoreCase))
            {
                curr = "EUR";
            }
            return curr;
        }

        public static decimal ToPositiveNumber(this decimal value)
        {
            // For a negative value this equals its negation: -5 - (-5) - (-5) = 5.
            return value < 0m ? value - value - value : value;
        }

        public static double ToPositiveNumber(this double value)
        {
            return value < 0 ? value - value - value : value;
        }

        public static decimal ToNegative(this decimal value)
        {
            // Flips the sign either way, so -3 gives 3.
            return 0m - value;
        }

        /// <summary>
        /// Returns overtime minutes, normal minutes and pay. Example: 600 minutes with
        /// OvertimeStartHours 8, HourRate 10 and OvertimeRateFactor 1.5 gives 120 overtime and 480
        /// normal minutes, and pay of 8 × 10 + 2 × 15 = 110.
        /// </summary>
        public static Tuple<int?, int?, decimal?> DoCalculations(this WorkTypeData workType, int timeInMinutes)
        {
            decimal? rate = null;
            int? overtimeMinutes = null;
            int? normalTimeMinutes = null;
            if (workType != null && workType.HasOvertime)
            {
                if (workType.OvertimeStartHours != null)
                {
                    if (workType.OvertimeStartHours > 0)
                    {
                        TimeSpan time = TimeSpan.FromMinutes(timeInMinutes);

                        TimeSpan osTime = TimeSpan.FromHours(Convert.ToDouble(workType.OvertimeStartHours.Value));

                        // Overtime needs time strictly beyond a start above zero; otherwise it
                        // stays null.
                        if (time > osTime)
                        {
                            overtimeMinutes = (int)(time - osTime).TotalMinutes;
                            normalTimeMinutes = (int)osTime.TotalMinutes;
                        }
                    }
                }
            }

            // Without overtime, all the time counts as normal time; zero minutes leaves normal
            // time null, so pay uses 0 hours.
            if (timeInMinutes > 0 && normalTimeMinutes == null)
                normalTimeMinutes = timeInMinutes;

            if (workType != null)
            {
                // Hours are rounded to two decimals before multiplying, so 100 minutes is paid as
                // 1.67 hours. A missing factor counts as 1, and a null work type leaves pay null.
                rate = Math.Round(Convert.ToDecimal(normalTimeMinutes ?? 0) / 60m, 2) * workType.HourRate;

                if (overtimeMinutes != null)
                {
                    rate = rate + (Math.Round(Convert.ToDecimal(overtimeMinutes ?? 0) / 60m, 2) * (workType.HourRate * (workType.OvertimeRateFactor ?? 1)));
                }
            }

            return new Tuple<int?, int?, decimal?>(overtimeMinutes, normalTimeMinutes, rate);
        }
    }
}
