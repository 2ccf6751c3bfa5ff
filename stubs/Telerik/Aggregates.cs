// Stand-in for Telerik UI for WPF (not served by any package registry here): the aggregate functions that grid
// columns carry. They describe a footer aggregate; this stand-in draws no footers and computes nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Telerik.Windows.Data
{
    public abstract class AggregateFunction
    {
        public string Caption { get; set; }
        public string ResultFormatString { get; set; }
    }

    /// <summary>
    /// An aggregate given as an expression over the items.
    /// </summary>
    public class AggregateFunction<TElement, TResult> : AggregateFunction
    {
        public Expression<Func<IEnumerable<TElement>, TResult>> AggregationExpression { get; set; }
    }

    /// <summary>
    /// An aggregate that applies the method AggregateMethodName of ExtensionMethodsType to SourceField.
    /// </summary>
    public abstract class EnumerableSelectorAggregateFunction : AggregateFunction
    {
        public string SourceField { get; set; }
        public Type SourceFieldType { get; set; }
        protected abstract string AggregateMethodName { get; }
        protected virtual Type ExtensionMethodsType => typeof(System.Linq.Enumerable);
    }

    public class SumFunction : EnumerableSelectorAggregateFunction
    {
        protected override string AggregateMethodName => "Sum";
    }

    public class AverageFunction : EnumerableSelectorAggregateFunction
    {
        protected override string AggregateMethodName => "Average";
    }

    public class AggregateFunctionCollection : Collection<AggregateFunction>
    {
    }
}
