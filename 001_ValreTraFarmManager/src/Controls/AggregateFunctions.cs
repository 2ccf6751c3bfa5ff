using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Controls
{
    /// <summary>
    /// Sum and Average over decimal values, for the grid's aggregate functions (DecimalSumFunction,
    /// DecimalAverageFunction): empty values count as nothing, and the average of no values is 0.
    /// </summary>
    public static class DecimalAggregateFunctions
    {
        public static decimal Sum<TSource>(IEnumerable<TSource> source, Func<TSource, decimal?> selector)
        {
            return source.Sum(item => selector(item) ?? 0m);
        }

        public static decimal Sum<TSource>(IEnumerable<TSource> source, Func<TSource, decimal> selector)
        {
            return source.Sum(selector);
        }

        public static decimal Average<TSource>(IEnumerable<TSource> source, Func<TSource, decimal?> selector)
        {
            var values = source.Select(selector).Where(value => value.HasValue).Select(value => value.Value).ToList();
            return values.Count == 0 ? 0m : values.Average();
        }

        public static decimal Average<TSource>(IEnumerable<TSource> source, Func<TSource, decimal> selector)
        {
            var values = source.Select(selector).ToList();
            return values.Count == 0 ? 0m : values.Average();
        }
    }

    /// <summary>
    /// Sum and Average over double values, for the grid's aggregate functions (DoubleSumFunction,
    /// DoubleAverageFunction): empty values count as nothing, and the average of no values is 0.
    /// </summary>
    public static class DoubleAggregateFunctions
    {
        public static double Sum<TSource>(IEnumerable<TSource> source, Func<TSource, double?> selector)
        {
            return source.Sum(item => selector(item) ?? 0d);
        }

        public static double Sum<TSource>(IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            return source.Sum(selector);
        }

        public static double Average<TSource>(IEnumerable<TSource> source, Func<TSource, double?> selector)
        {
            var values = source.Select(selector).Where(value => value.HasValue).Select(value => value.Value).ToList();
            return values.Count == 0 ? 0d : values.Average();
        }

        public static double Average<TSource>(IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            var values = source.Select(selector).ToList();
            return values.Count == 0 ? 0d : values.Average();
        }
    }
}
