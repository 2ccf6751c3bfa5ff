using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace ValreTra.FarmManager.Controls
{
    /// <summary>
    /// This class calculates the sum of all items decimal values in a specified property.
    /// </summary>
    public class DynamicDecimalSumFunction : AggregateFunction<object, object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicDecimalSumFunction"/> class.
        /// </summary>
        public DynamicDecimalSumFunction()
        {
            // The engine evaluates this expression over the items being aggregated and gets back
            // the boxed decimal total.
            this.AggregationExpression =
                (Expression<System.Func<IEnumerable<object>, object>>)(items => DecimalSum(items));
        }

        /// <summary>
        /// The field to be summed.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Calculates the sum of all items.
        /// </summary>
        /// <param name="items">Collection items.</param>
        /// <returns>Decimal sum.</returns>
        public object DecimalSum(IEnumerable<object> items)
        {
            // Initialize the return value.
            decimal sum = default(decimal);

            // Iterate over all dictionary items.
            foreach (IDictionary<string, object> item in items.Cast<IDictionary<string, object>>())
            {
                decimal decimalValue;

                // Every item must be a dictionary that contains Field, or the cast or the lookup
                // throws. A null value counts as 0 and text that doesn't parse is skipped, so 1.5,
                // null, "abc" and 2 sum to 3.5. Parsing uses the current culture.
                if (decimal.TryParse(item[this.Field]?.ToString() ?? "0", out decimalValue))
                {
                    sum += decimalValue;
                }
            }

            // Return the sum.
            return sum;
        }
    }
}
