// Stand-in for Telerik UI for WPF (not served by any package registry here): the cartesian chart, its axes and
// series. Only the members the app uses; nothing is drawn.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Charting
{
    public enum AxisLabelFitMode
    {
        MultiLine,
        Rotate,
    }

    public enum AxisVerticalLocation
    {
        Bottom,
        Top,
    }

    public enum AxisHorizontalLocation
    {
        Left,
        Right,
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public abstract class CartesianAxis : Control
    {
        public object Title { get; set; }
        public Brush ElementBrush { get; set; }
        public AxisVerticalLocation VerticalLocation { get; set; }
        public AxisHorizontalLocation HorizontalLocation { get; set; }
        public AxisLabelFitMode LabelFitMode { get; set; }
    }

    public class LinearAxis : CartesianAxis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(LinearAxis), new PropertyMetadata(double.NegativeInfinity));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(LinearAxis), new PropertyMetadata(double.PositiveInfinity));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }

    public class CategoricalAxis : CartesianAxis
    {
    }

    /// <summary>
    /// The member of each item that a series reads; markup gives it as the member's name.
    /// </summary>
    [TypeConverter(typeof(DataPointBindingConverter))]
    public abstract class DataPointBinding
    {
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding()
        {
        }

        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }
    }

    public class DataPointBindingConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return new PropertyNameDataPointBinding((string)value);
        }
    }

    /// <summary>
    /// A series: the items it plots, the members giving each item's category and value, and the axes it is drawn
    /// against where they are not the chart's.
    /// </summary>
    public abstract class CartesianSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(CartesianSeries));

        public static readonly DependencyProperty HorizontalAxisProperty = DependencyProperty.Register(
            "HorizontalAxis", typeof(CartesianAxis), typeof(CartesianSeries));

        public static readonly DependencyProperty VerticalAxisProperty = DependencyProperty.Register(
            "VerticalAxis", typeof(CartesianAxis), typeof(CartesianSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public CartesianAxis HorizontalAxis
        {
            get { return (CartesianAxis)GetValue(HorizontalAxisProperty); }
            set { SetValue(HorizontalAxisProperty, value); }
        }

        public CartesianAxis VerticalAxis
        {
            get { return (CartesianAxis)GetValue(VerticalAxisProperty); }
            set { SetValue(VerticalAxisProperty, value); }
        }

        public DataPointBinding CategoryBinding { get; set; }
        public DataPointBinding ValueBinding { get; set; }
    }

    public class BarSeries : CartesianSeries
    {
    }

    public class LineSeries : CartesianSeries
    {
    }

    /// <summary>
    /// Makes a series per item of Source, as its descriptors say.
    /// </summary>
    public class ChartSeriesProvider : DependencyObject
    {
        /// <summary>
        /// Source is only stored: unlike Telerik's provider, which builds a series for each Source
        /// item from its descriptors, this stub never creates any series or adds one to a chart.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(IEnumerable), typeof(ChartSeriesProvider));

        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Collection<ChartSeriesDescriptor> SeriesDescriptors { get; } = new Collection<ChartSeriesDescriptor>();
    }

    public abstract class ChartSeriesDescriptor
    {
        /// <summary>
        /// The member of a Source item that holds the series' items.
        /// </summary>
        public string ItemsSourcePath { get; set; }
    }

    public class CategoricalSeriesDescriptor : ChartSeriesDescriptor
    {
        public string CategoryPath { get; set; }
        public string ValuePath { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The chart control; this stand-in draws nothing.
    /// </summary>
    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        public static readonly DependencyProperty HorizontalAxisProperty = DependencyProperty.Register(
            "HorizontalAxis", typeof(CartesianAxis), typeof(RadCartesianChart));

        public static readonly DependencyProperty VerticalAxisProperty = DependencyProperty.Register(
            "VerticalAxis", typeof(CartesianAxis), typeof(RadCartesianChart));

        public CartesianAxis HorizontalAxis
        {
            get { return (CartesianAxis)GetValue(HorizontalAxisProperty); }
            set { SetValue(HorizontalAxisProperty, value); }
        }

        public CartesianAxis VerticalAxis
        {
            get { return (CartesianAxis)GetValue(VerticalAxisProperty); }
            set { SetValue(VerticalAxisProperty, value); }
        }

        /// <summary>
        /// Series added here are only held; their items, bindings and axes are never read, whereas
        /// Telerik's chart plots each series.
        /// </summary>
        public Collection<CartesianSeries> Series { get; } = new Collection<CartesianSeries>();

        public ChartSeriesProvider SeriesProvider { get; set; }
    }
}
