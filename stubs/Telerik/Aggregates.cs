// Stand-in for Telerik UI for WPF (not served by any package registry here): the aggregate functions that grid
// columns carry. Each computes its result over the grid's items; the grid shows it in its footer row (GridView.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    public abstract class AggregateFunction
    {
        public string Caption { get; set; }
        public string ResultFormatString { get; set; }

        /// <summary>
        /// The caption and the result over the items (a grouped view's groups give their items; the grid's new-item
        /// row is left out), formatted by ResultFormatString. member is the column's bound member.
        /// </summary>
        internal string Format(IEnumerable items, string member)
        {
            var value = Compute(Leaves(items).ToList(), member);
            return Caption + (string.IsNullOrEmpty(ResultFormatString) ? Convert.ToString(value) : string.Format(ResultFormatString, value));
        }

        internal abstract object Compute(IEnumerable<object> items, string member);

        private static IEnumerable<object> Leaves(IEnumerable items)
        {
            return items.Cast<object>()
                .SelectMany(item => item is AggregateFunctionsGroup group ? Leaves(group.Items) : new[] { item })
                .Where(item => item != CollectionView.NewItemPlaceholder);
        }
    }

    /// <summary>
    /// An aggregate given as an expression over the items.
    /// </summary>
    public class AggregateFunction<TElement, TResult> : AggregateFunction
    {
        public Expression<Func<IEnumerable<TElement>, TResult>> AggregationExpression { get; set; }

        internal override object Compute(IEnumerable<object> items, string member)
        {
            return AggregationExpression.Compile()(items.Cast<TElement>());
        }
    }

    /// <summary>
    /// An aggregate that applies the method AggregateMethodName of ExtensionMethodsType to SourceField (the column's
    /// member when empty), read from each item's property or dictionary key. The method is a static
    /// Name&lt;TSource&gt;(IEnumerable&lt;TSource&gt;, Func&lt;TSource, T&gt;): the one whose T is SourceFieldType (else the
    /// values' type) is taken, else decimal, nullable T first; the values are converted to T.
    /// </summary>
    public abstract class EnumerableSelectorAggregateFunction : AggregateFunction
    {
        public string SourceField { get; set; }
        public Type SourceFieldType { get; set; }
        protected abstract string AggregateMethodName { get; }
        protected virtual Type ExtensionMethodsType => typeof(System.Linq.Enumerable);

        internal override object Compute(IEnumerable<object> items, string member)
        {
            var field = string.IsNullOrEmpty(SourceField) ? member : SourceField;
            var values = items.Select(item => MemberValue.Get(item, field)).ToList();
            var type = Underlying(SourceFieldType ?? values.FirstOrDefault(value => value != null)?.GetType() ?? typeof(decimal));
            var method = ExtensionMethodsType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == AggregateMethodName && m.IsGenericMethodDefinition && m.GetParameters().Length == 2)
                .Select(m => m.MakeGenericMethod(typeof(object)))
                .OrderBy(m => Underlying(SelectorResult(m)) != type)
                .ThenBy(m => Underlying(SelectorResult(m)) != typeof(decimal))
                .ThenBy(m => Nullable.GetUnderlyingType(SelectorResult(m)) == null)
                .First();

            var result = SelectorResult(method);
            Func<object, object> convert = value => value == null ? null : Convert.ChangeType(value, Underlying(result), CultureInfo.CurrentCulture);
            var parameter = Expression.Parameter(typeof(object));
            var selector = Expression.Lambda(Expression.Convert(Expression.Invoke(Expression.Constant(convert), parameter), result), parameter).Compile();
            return method.Invoke(null, new object[] { values, selector });
        }

        private static Type SelectorResult(MethodInfo method)
        {
            return method.GetParameters()[1].ParameterType.GetGenericArguments()[1];
        }

        private static Type Underlying(Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }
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
