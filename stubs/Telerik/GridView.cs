// Stand-in for Telerik UI for WPF (not served by any package registry here): the grid view and its columns,
// built on WPF's DataGrid. Only the members the app uses.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Base of the grid: a DataGrid whose rows are GridViewRow, with the grid view's extra settings.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        /// <summary>
        /// Raised each time the grid's items are reloaded (a new ItemsSource or a reset of it).
        /// </summary>
        public event EventHandler DataLoaded;

        public bool CanUserGroupColumns { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowToolbar { get; set; }
        public bool ShowColumnFooters { get; set; }
        public Visibility RowIndicatorVisibility { get; set; }

        /// <summary>
        /// Groups are not drawn by this stand-in, so there is nothing to expand.
        /// </summary>
        public void ExpandAllGroups()
        {
        }

        /// <summary>
        /// Adds a new item to the bound collection and starts editing its row.
        /// </summary>
        public void BeginInsert()
        {
            IEditableCollectionView view = Items;
            if (!view.CanAddNew)
            {
                return;
            }

            var item = view.AddNew();
            view.CommitNew();
            SelectedItem = item;
            ScrollIntoView(item);
            BeginEdit();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                DataLoaded?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A row of the grid; its Item is the bound item.
    /// </summary>
    public class GridViewRow : DataGridRow
    {
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The grid view control.
    /// </summary>
    public class RadGridView : GridViewDataControl
    {
    }

    /// <summary>
    /// The grid's commands; copy is the DataGrid's own copy of the selected rows.
    /// </summary>
    public static class RadGridViewCommands
    {
        public static RoutedUICommand Copy => ApplicationCommands.Copy;
    }

    /// <summary>
    /// A grid column: a DataGrid text column with the grid view's column settings.
    /// </summary>
    public class GridViewColumn : DataGridTextColumn
    {
        /// <summary>
        /// Shown or collapsed through the column's Visibility.
        /// </summary>
        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public object Footer { get; set; }
        public TextAlignment FooterTextAlignment { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public Brush Background { get; set; }
        public string ColumnGroupName { get; set; }
        public bool IsGroupable { get; set; } = true;
        public bool IsFilterable { get; set; } = true;
        public bool ShowColumnWhenGrouped { get; set; } = true;

        public AggregateFunctionCollection AggregateFunctions { get; } = new AggregateFunctionCollection();

        /// <summary>
        /// The same collection as AggregateFunctions, under the name the markup uses.
        /// </summary>
        public AggregateFunctionCollection Aggregates => AggregateFunctions;
    }

    /// <summary>
    /// A column bound to a member of the row's item.
    /// </summary>
    public abstract class GridViewBoundColumnBase : GridViewColumn
    {
        /// <summary>
        /// The column's binding; it is the DataGrid column's Binding.
        /// </summary>
        public Binding DataMemberBinding
        {
            get { return Binding as Binding; }
            set { Binding = value; }
        }

        public Type DataType { get; set; }
        public string GroupMemberPath { get; set; }
        public string FilterMemberPath { get; set; }
        public Type FilterMemberType { get; set; }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }
}
