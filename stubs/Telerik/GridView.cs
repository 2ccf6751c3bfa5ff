// Stand-in for Telerik UI for WPF (not served by any package registry here): the grid view and its columns,
// built on WPF's DataGrid, with a footer row for the columns' footers and aggregates. Only the members the app uses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Base of the grid: a DataGrid whose rows are GridViewRow, with the grid view's extra settings; no blank new row
    /// (BeginInsert adds one), and a grouped view's rows under a header per group (its key). With
    /// ShowColumnFooters, a row under the rows shows each column's Footer and its aggregate results, recomputed
    /// when the items, the columns or a cell change.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        private readonly StackPanel footerRow = new StackPanel { Orientation = Orientation.Horizontal };
        private DispatcherOperation footersUpdate;

        private static readonly DependencyProperty ContextBindingsProperty = DependencyProperty.RegisterAttached(
            "ContextBindings", typeof(Dictionary<DependencyProperty, Binding>), typeof(GridViewDataControl));

        public GridViewDataControl()
        {
            CanUserAddRows = false;
            var header = new FrameworkElementFactory(typeof(TextBlock));
            header.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            header.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            GroupStyle.Add(new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = header } });
            Columns.CollectionChanged += (s, e) => UpdateFootersLater();
            Columns.CollectionChanged += (s, e) => BindColumnsToDataContext();
            DataContextChanged += (s, e) => BindColumnsToDataContext();
        }

        /// <summary>
        /// A grid view's columns take the grid's DataContext, which DataGrid columns lack: each binding that a
        /// column's markup sets on its own properties (Header, IsVisible) without a source is set again with the
        /// grid's DataContext as its source.
        /// </summary>
        private void BindColumnsToDataContext()
        {
            foreach (var column in Columns)
            {
                var bindings = (Dictionary<DependencyProperty, Binding>)column.GetValue(ContextBindingsProperty);
                if (bindings == null)
                {
                    bindings = new Dictionary<DependencyProperty, Binding>();
                    var values = column.GetLocalValueEnumerator();
                    while (values.MoveNext())
                    {
                        if (BindingOperations.GetBinding(column, values.Current.Property) is Binding binding &&
                            binding.Source == null && binding.RelativeSource == null && binding.ElementName == null)
                        {
                            bindings[values.Current.Property] = binding;
                        }
                    }

                    column.SetValue(ContextBindingsProperty, bindings);
                }

                foreach (var pair in bindings)
                {
                    BindingOperations.SetBinding(column, pair.Key, new Binding
                    {
                        Path = pair.Value.Path,
                        Converter = pair.Value.Converter,
                        ConverterParameter = pair.Value.ConverterParameter,
                        StringFormat = pair.Value.StringFormat,
                        Mode = BindingMode.OneWay,
                        Source = DataContext,
                    });
                }
            }
        }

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
        /// Groups are always drawn expanded, so there is nothing to expand.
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

        /// <summary>
        /// With ShowColumnFooters (set in markup), puts the footer row under the template's scroll viewer (the column
        /// headers and the rows).
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (ShowColumnFooters && GetTemplateChild("DG_ScrollViewer") is ScrollViewer scrollViewer && VisualTreeHelper.GetParent(scrollViewer) is Border border)
            {
                (footerRow.Parent as Panel)?.Children.Remove(footerRow);
                border.Child = null;
                var panel = new DockPanel();
                DockPanel.SetDock(footerRow, Dock.Bottom);
                panel.Children.Add(footerRow);
                panel.Children.Add(scrollViewer);
                border.Child = panel;
            }

            UpdateFootersLater();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                DataLoaded?.Invoke(this, EventArgs.Empty);
            }

            UpdateFootersLater();
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            UpdateFootersLater();
        }

        /// <summary>
        /// Rebuilds the footer row once the current changes are done (the edited value committed, all added items in).
        /// </summary>
        private void UpdateFootersLater()
        {
            if (ShowColumnFooters && footersUpdate?.Status != DispatcherOperationStatus.Pending)
            {
                footersUpdate = Dispatcher.BeginInvoke(new Action(UpdateFooters));
            }
        }

        /// <summary>
        /// One cell per column, as wide as the column: its Footer and a line per aggregate (caption and result).
        /// </summary>
        private void UpdateFooters()
        {
            footerRow.Children.Clear();
            var rowHeader = new Border();
            rowHeader.SetBinding(WidthProperty, new Binding(nameof(RowHeaderActualWidth)) { Source = this });
            footerRow.Children.Add(rowHeader);
            foreach (var column in Columns.OrderBy(c => c.DisplayIndex))
            {
                var gridViewColumn = column as GridViewColumn;
                var member = (column as GridViewBoundColumnBase)?.DataMemberBinding?.Path?.Path;
                var lines = gridViewColumn?.AggregateFunctions.Select(f => f.Format(Items, member)).ToList() ?? new List<string>();
                if (gridViewColumn?.Footer != null)
                {
                    lines.Insert(0, gridViewColumn.Footer.ToString());
                }

                var cell = new TextBlock
                {
                    Text = string.Join(Environment.NewLine, lines),
                    TextAlignment = gridViewColumn?.FooterTextAlignment ?? TextAlignment.Left,
                    FontWeight = FontWeights.Bold,
                    Padding = new Thickness(2, 1, 2, 1),
                };
                cell.SetBinding(WidthProperty, new Binding(nameof(column.ActualWidth)) { Source = column });
                cell.SetBinding(VisibilityProperty, new Binding(nameof(column.Visibility)) { Source = column });
                footerRow.Children.Add(cell);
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
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true,
                (d, e) => ((GridViewColumn)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        /// <summary>
        /// Shown or collapsed through the column's Visibility.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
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
