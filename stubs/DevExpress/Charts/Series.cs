// Stand-in for DevExpress.Xpf.Charts (charts), not served here: a plain stand-in (renderer). Diagrams, series and points
// hold the chart's data; ChartControl lists it as text.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace DevExpress.Xpf.Charts
{
    [ContentProperty("Series")]
    public class Diagram
    {
        public Diagram()
        {
            Series = new List<Series>();
        }

        public List<Series> Series { get; private set; }
    }

    public class XYDiagram2D : Diagram
    {
    }

    public class SimpleDiagram2D : Diagram
    {
    }

    [ContentProperty("Points")]
    public abstract class Series
    {
        protected Series()
        {
            Points = new List<SeriesPoint>();
        }

        public string DisplayName { get; set; }

        public List<SeriesPoint> Points { get; private set; }

        public SeriesLabel Label { get; set; }
    }

    public class BarSideBySideSeries2D : Series
    {
    }

    public abstract class PieSeries : Series
    {
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.RegisterAttached("LabelPosition", typeof(PieLabelPosition), typeof(PieSeries), new PropertyMetadata(PieLabelPosition.Inside));

        /// <summary>
        /// How far a slice is pulled out of the pie, as a share of the radius (set on a SeriesPoint, animatable).
        /// </summary>
        public static readonly DependencyProperty ExplodedDistanceProperty =
            DependencyProperty.RegisterAttached("ExplodedDistance", typeof(double), typeof(PieSeries), new PropertyMetadata(0.0));

        protected PieSeries()
        {
            Titles = new List<Title>();
        }

        public List<Title> Titles { get; private set; }

        public static double GetExplodedDistance(SeriesPoint point)
        {
            return (double)point.GetValue(ExplodedDistanceProperty);
        }
    }

    public class PieSeries2D : PieSeries
    {
    }

    public enum PieLabelPosition
    {
        Inside
    }

    /// <summary>
    /// One argument/value pair. Animatable, so a storyboard can animate the pie's ExplodedDistance on it.
    /// </summary>
    public class SeriesPoint : Animatable
    {
        public SeriesPoint()
        {
        }

        public SeriesPoint(object argument, double value)
        {
            Argument = argument;
            Value = value;
        }

        public object Argument { get; set; }

        public double Value { get; set; }

        protected override Freezable CreateInstanceCore()
        {
            return new SeriesPoint();
        }
    }

    /// <summary>
    /// How a series labels its points: TextPattern with {A} for the argument and {V} for the value.
    /// </summary>
    public class SeriesLabel : DependencyObject
    {
        public double FontSize { get; set; }

        public string TextPattern { get; set; }
    }

    public class Title
    {
        public object Content { get; set; }
    }
}
