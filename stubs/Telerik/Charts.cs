// Stand-in for Telerik UI for WPF (not served by any package registry here): the cartesian chart and its axes.
// Only the members the app uses; nothing is drawn.
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Charting;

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
    public abstract class CartesianAxis
    {
        public object Title { get; set; }
        public Brush ElementBrush { get; set; }
        public AxisVerticalLocation VerticalLocation { get; set; }
        public AxisHorizontalLocation HorizontalLocation { get; set; }
        public AxisLabelFitMode LabelFitMode { get; set; }
    }

    public class LinearAxis : CartesianAxis
    {
    }

    public class CategoricalAxis : CartesianAxis
    {
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The chart control; this stand-in draws nothing.
    /// </summary>
    public class RadCartesianChart : Control
    {
    }
}
