/*
 * Lets a Telerik grid take its columns from a bound collection through the ColumnsCollection
 * attached property, and defines Sum and Average aggregate functions for decimal and double
 * values. When the property changes, the change callback first unhooks the handler kept in a
 * private attached property from the old collection. It then clears the grid's Columns and copies
 * in every GridViewColumn item of the new collection. If the new collection is an
 * ObservableCollection of GridViewColumn or of GridViewDataColumn, a handler replays its Add,
 * Remove, Move, Replace and Reset changes onto grid.Columns. That handler is stored on the grid so
 * the next change can remove it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;

namespace ValreTra.FarmManager.Controls
{
    public class RadGridViewHelper
    {
        /// <summary>
        /// Public attached property holding the column source, and every change to it runs
        /// ColumnsCollectionsChanged. It is typed as IEnumerable, so any sequence can be bound.
        /// Only GridViewColumn items reach the grid, and only the two ObservableCollection types
        /// are followed after the first copy.
        /// </summary>
        public static readonly DependencyProperty ColumnsCollectionProperty =
            DependencyProperty.RegisterAttached(
            "ColumnsCollection",
            typeof(IEnumerable),
            typeof(RadGridViewHelper),
            new PropertyMetadata(new PropertyChangedCallback(ColumnsCollectionsChanged)));

        /// <summary>
        /// Per-grid store of the handler subscribed to the current source collection. Keeping it on
        /// the grid is what lets the next change unsubscribe from the old collection. Without it,
        /// the old collection would keep editing this grid's columns, and its event would keep the
        /// grid reachable through the handler's closure.
        /// </summary>
        private static readonly DependencyProperty ColumnsChangedHandlerProperty =
            DependencyProperty.RegisterAttached(
            "ColumnsChangedHandler",
            typeof(NotifyCollectionChangedEventHandler),
            typeof(RadGridViewHelper),
            new PropertyMetadata(null));

        /// <summary>
        /// Ignores any target that is not a GridViewDataControl. The grid's Columns are rebuilt
        /// from scratch on each change, so columns added to the grid some other way are lost
        /// whenever the source is replaced.
        /// </summary>
        private static void ColumnsCollectionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var grid = d as GridViewDataControl;
            if (grid != null)
            {
                // Unhook first. The old handler is removed only when the old value raises change
                // events, but the stored reference is cleared in every case, so a stale handler is
                // not carried over.
                var oldHandler = grid.GetValue(ColumnsChangedHandlerProperty) as NotifyCollectionChangedEventHandler;
                var oldColumns = e.OldValue as INotifyCollectionChanged;
                if (oldHandler != null && oldColumns != null)
                    oldColumns.CollectionChanged -= oldHandler;
                grid.ClearValue(ColumnsChangedHandlerProperty);

                var columns = e.NewValue as IEnumerable;
                // Cleared before the null check, so binding null leaves the grid with no columns
                // and no subscription.
                grid.Columns.Clear();

                if (columns == null)
                    return;

                foreach (var column in columns)
                {
                    // Items that are not GridViewColumn are skipped silently. A plain list or
                    // array is copied once here and never followed afterwards.
                    var gridViewColumn = column as GridViewColumn;
                    if (gridViewColumn != null)
                    {
                        grid.Columns.Add(gridViewColumn);
                    }
                }

                // ObservableCollection<GridViewDataColumn> is not an
                // ObservableCollection<GridViewColumn>, because generic classes are not covariant.
                // Data-column collections therefore fail this cast and fall through to the second
                // branch below.
                var gridViewColumns = columns as ObservableCollection<GridViewColumn>;
                if (gridViewColumns != null)
                {
                    // The handler works by index and relies on grid.Columns holding the same items
                    // in the same order as the source collection.
                    NotifyCollectionChangedEventHandler handler = (sender, args) =>
                         {
                             // Clear on the source arrives as Reset. The grid is emptied, then any
                             // NewItems carried by the event are appended in order.
                             if (args.Action == NotifyCollectionChangedAction.Reset)
                             {
                                 grid.Columns.Clear();

                                 if (args.NewItems != null)
                                 {
                                     foreach (GridViewDataColumn column in args.NewItems)
                                     {
                                         grid.Columns.Add(column);
                                     }
                                 }
                             }
                             else if (args.Action == NotifyCollectionChangedAction.Add)
                             {
                                 if (args.NewItems != null)
                                 {
                                     foreach (GridViewColumn column in args.NewItems)
                                     {
                                         // Each new column goes to its current position in the
                                         // source, read with IndexOf. Example: inserting a column
                                         // at index 1 of a source holding A and B gives A, new, B
                                         // in both the source and the grid.
                                         grid.Columns.Insert(gridViewColumns.IndexOf(column), column);
                                     }
                                 }
                             }
                             else if (args.Action == NotifyCollectionChangedAction.Move)
                             {
                                 // Uses the event's indices unchanged, which matches only while
                                 // the two orders agree.
                                 grid.Columns.Move(args.OldStartingIndex, args.NewStartingIndex);
                             }
                             else if (args.Action == NotifyCollectionChangedAction.Remove)
                             {
                                 // Removal is by reference, so the grid drops the same column
                                 // objects the source dropped.
                                 foreach (GridViewColumn column in args.OldItems)
                                 {
                                     grid.Columns.Remove(column);
                                 }
                             }
                             else if (args.Action == NotifyCollectionChangedAction.Replace)
                             {
                                 // Only the first new item is written, at the event's start index.
                                 grid.Columns[args.NewStartingIndex] = args.NewItems[0] as GridViewColumn;
                             }
                         };
                    gridViewColumns.CollectionChanged += handler;
                    // Stored so the next ColumnsCollectionsChanged call can unsubscribe it.
                    grid.SetValue(ColumnsChangedHandlerProperty, handler);
                }
                else
                {
                    // Same handling as above, applied to a collection of GridViewDataColumn; this
                    // handler captures datacolumns for its IndexOf lookups.
                    var datacolumns = columns as ObservableCollection<GridViewDataColumn>;
                    if (datacolumns != null)
                    {
                        NotifyCollectionChangedEventHandler handler = (sender, args) =>
                        {
                            if (args.Action == NotifyCollectionChangedAction.Reset)
                            {
                                grid.Columns.Clear();

                                if (args.NewItems != null)
                                {
                                    foreach (GridViewDataColumn column in args.NewItems)
                                    {
                                        grid.Columns.Add(column);
                                    }
                                }
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Add)
                            {
                                if (args.NewItems != null)
                                {
                                    foreach (GridViewDataColumn column in args.NewItems)
                                    {
                                        grid.Columns.Insert(datacolumns.IndexOf(column), column);
                                    }
                                }
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Move)
                            {
                                grid.Columns.Move(args.OldStartingIndex, args.NewStartingIndex);
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Remove)
                            {
                                foreach (GridViewDataColumn column in args.OldItems)
                                {
                                    grid.Columns.Remove(column);
                                }
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Replace)
                            {
                                grid.Columns[args.NewStartingIndex] = args.NewItems[0] as GridViewDataColumn;
                            }
                        };
                        datacolumns.CollectionChanged += handler;
                        grid.SetValue(ColumnsChangedHandlerProperty, handler);
                    }
                }
            }
        }

        /// <summary>
        /// Typed accessors for setting the property from XAML or code. They accept and return
        /// IEnumerable&lt;GridViewDataColumn&gt;, not the IEnumerable the property is registered
        /// with.
        /// </summary>
        public static void SetColumnsCollection(DependencyObject d, IEnumerable<GridViewDataColumn> columns)
        {
            d.SetValue(ColumnsCollectionProperty, columns);
        }

        /// <summary>
        /// Returns null when nothing has been set, since the property's default is null; any other
        /// stored value is cast to IEnumerable&lt;GridViewDataColumn&gt;.
        /// </summary>
        public static IEnumerable<GridViewDataColumn> GetColumnsCollection(DependencyObject d)
        {
            return (IEnumerable<GridViewDataColumn>)d.GetValue(ColumnsCollectionProperty);
        }
    }

    /// <summary>
    /// The base EnumerableSelectorAggregateFunction builds its aggregate by calling the extension
    /// method named by AggregateMethodName on the type given by ExtensionMethodsType. This pair
    /// selects Sum on DecimalAggregateFunctions.
    /// </summary>
    public class DecimalSumFunction : EnumerableSelectorAggregateFunction
    {
        protected override string AggregateMethodName
        {
            get
            {
                return "Sum";
            }
        }

        protected override Type ExtensionMethodsType
        {
            get
            {

                return typeof(DecimalAggregateFunctions);
            }
        }
    }

    /// <summary>
    /// You can use the AggregateFunction class in order to provide your custom Aggregate function that will be used 
    /// </summary>
    public class DecimalAverageFunction : EnumerableSelectorAggregateFunction
    {
        protected override string AggregateMethodName
        {
            get
            {
                return "Average";
            }
        }


        /// <summary>
        /// The Average variants set the caption shown beside the result, while the Sum variants
        /// leave the base caption.
        /// </summary>
        public DecimalAverageFunction()
        {
            this.Caption = "Average: ";
        }


        protected override Type ExtensionMethodsType
        {
            get
            {

                return typeof(DecimalAggregateFunctions);
            }
        }
    }

    /// <summary>
    /// Same as DecimalSumFunction, but takes Sum from DoubleAggregateFunctions.
    /// </summary>
    public class DoubleSumFunction : EnumerableSelectorAggregateFunction
    {
        protected override string AggregateMethodName
        {
            get
            {
                return "Sum";
            }
        }

        protected override Type ExtensionMethodsType
        {
            get
            {

                return typeof(DoubleAggregateFunctions);
            }
        }
    }

    /// <summary>
    /// You can use the AggregateFunction class in order to provide your custom Aggregate function that will be used 
    /// </summary>
    public class DoubleAverageFunction : EnumerableSelectorAggregateFunction
    {
        protected override string AggregateMethodName
        {
            get
            {
                return "Average";
            }
        }


        public DoubleAverageFunction()
        {
            this.Caption = "Average: ";
        }


        /// <summary>
        /// Pairs with the "Average" name above, so the average is taken from
        /// DoubleAggregateFunctions.
        /// </summary>
        protected override Type ExtensionMethodsType
        {
            get
            {

                return typeof(DoubleAggregateFunctions);
            }
        }
    }
}
