// Stand-in for Telerik UI for WPF (not served by any package registry here): the data view with its filter and
// group descriptors, built on WPF's ListCollectionView. Only the members the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// A view over a collection that keeps the items passing every filter descriptor. With group descriptors,
    /// enumerating it gives one AggregateFunctionsGroup per key (in order of first appearance), nested in
    /// descriptor order; without, the items in source order. Members are read by name from
    /// IDictionary&lt;string, object&gt; rows (ExpandoObject) or from public properties.
    /// </summary>
    public class QueryableCollectionView : ListCollectionView
    {
        public QueryableCollectionView(IEnumerable source)
            : base(source as IList ?? source.Cast<object>().ToList())
        {
            FilterDescriptors.CollectionChanged += (s, e) =>
                Filter = FilterDescriptors.Count == 0 ? null : (Predicate<object>)(item => FilterDescriptors.All(f => f.Matches(item)));
            GroupDescriptors.CollectionChanged += (s, e) =>
            {
                GroupDescriptions.Clear();
                foreach (var descriptor in GroupDescriptors)
                {
                    GroupDescriptions.Add(new MemberGroupDescription(descriptor.Member));
                }
            };
        }

        /// <summary>
        /// Filters are read when the view refreshes, so a changed Value applies on the next Refresh.
        /// </summary>
        public ObservableCollection<FilterDescriptor> FilterDescriptors { get; } = new ObservableCollection<FilterDescriptor>();

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        /// <summary>
        /// Changes made before the returned object is disposed apply at once (so items can be removed meanwhile);
        /// disposing it refreshes the view.
        /// </summary>
        public override IDisposable DeferRefresh()
        {
            return new RefreshOnDispose(this);
        }

        protected override IEnumerator GetEnumerator()
        {
            return Groups == null ? base.GetEnumerator() : Groups.Select(ToGroup).GetEnumerator();
        }

        private static object ToGroup(object item)
        {
            return item is CollectionViewGroup group
                ? new AggregateFunctionsGroup(group.Name, group.Items.Select(ToGroup).ToList())
                : item;
        }

        private class RefreshOnDispose : IDisposable
        {
            private readonly QueryableCollectionView view;

            public RefreshOnDispose(QueryableCollectionView view)
            {
                this.view = view;
            }

            public void Dispose()
            {
                view.Refresh();
            }
        }

        private class MemberGroupDescription : GroupDescription
        {
            private readonly string member;

            public MemberGroupDescription(string member)
            {
                this.member = member;
            }

            public override object GroupNameFromItem(object item, int level, CultureInfo culture)
            {
                return MemberValue.Get(item, member);
            }
        }
    }

    /// <summary>
    /// One group of a grouped view: its key and its items (or sub-groups).
    /// </summary>
    public class AggregateFunctionsGroup
    {
        public AggregateFunctionsGroup(object key, IEnumerable items)
        {
            Key = key;
            Items = items;
        }

        public object Key { get; }
        public IEnumerable Items { get; }
    }

    public enum FilterOperator
    {
        IsLessThanOrEqualTo,
    }

    /// <summary>
    /// Keeps the items whose member compares to Value as the operator says; an item without the member, or a
    /// null Value, is left out.
    /// </summary>
    public class FilterDescriptor
    {
        public FilterDescriptor(string member, FilterOperator filterOperator, object value)
        {
            Member = member;
            Operator = filterOperator;
            Value = value;
        }

        public string Member { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }

        internal bool Matches(object item)
        {
            var itemValue = MemberValue.Get(item, Member);
            if (itemValue == null || Value == null)
            {
                return false;
            }

            var value = Convert.ChangeType(Value, itemValue.GetType(), CultureInfo.InvariantCulture);
            return Comparer<object>.Default.Compare(itemValue, value) <= 0;
        }
    }

    /// <summary>
    /// Groups a view by the values of a member.
    /// </summary>
    public class GroupDescriptor
    {
        public string Member { get; set; }
    }

    internal static class MemberValue
    {
        public static object Get(object item, string member)
        {
            if (item is IDictionary<string, object> row)
            {
                return row.TryGetValue(member, out var value) ? value : null;
            }

            return item?.GetType().GetProperty(member)?.GetValue(item);
        }
    }
}
