/*
 * Telerik grid aggregate that gives a fill-weight-weighted ratio for one column. It sums the named
 * Field and FillWeight over qualifying rows and divides the first sum by the second. Rows must be
 * IDictionary<string, object>. An optional Qualifier filter picks which rows count, and with no
 * filter every row does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Markup;
using Telerik.Windows.Data;

namespace ValreTra.FarmManager.Houses.AggregateFuntions
{
    class HouseCycleAverageYieldAggregate: AggregateFunction<object, double>
    {
        public HouseCycleAverageYieldAggregate()
        {
            AggregationExpression = items => AverageYield(items);
        }

        /// <summary>
        /// Held only weakly: once nothing else references the delegate, the getter returns null and
        /// every row counts.
        /// </summary>
        WeakReference qualifier;
        public Func<object, bool> Qualifier
        {
            get
            {
                if (qualifier != null &&
                    qualifier.Target != null)
                {
                    return (Func<object, bool>)qualifier.Target;
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    qualifier = null;
                }
                else
                {
                    qualifier = new WeakReference(value);
                }
            }
        }

        public string Field { get; set; }

        private double AverageYield(IEnumerable<object> items)
        {
            // With no column chosen there is no result, and no row is read.
            if (string.IsNullOrWhiteSpace(Field))
            {
                return 0;
            }

            decimal weight = 0;
            decimal amount = 0;

            var qualifier = this.Qualifier;

            var dictionaries = items.Cast<IDictionary<string, object>>();
            foreach (var dictionary in dictionaries)
            {
                if (qualifier == null || qualifier(dictionary))
                {
                    weight += Convert.ToDecimal((dictionary["FillWeight"]));
                    amount += Convert.ToDecimal((dictionary[Field]));
                }
            }

            // Guards the division; rows (FillWeight 1000, Field 50) and (3000, 150) give 200 /
            // 4000 = 0.05.
            if (weight == 0 || amount == 0)
            {
                return 0;
            }

            return Convert.ToDouble(amount / weight);
        }
    }
}
