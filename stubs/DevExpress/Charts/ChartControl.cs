// Stand-in for DevExpress.Xpf.Charts' ChartControl, not served here: a plain stand-in (renderer) that lists each series'
// title and its points ("argument: value", or the series label's pattern) as text instead of drawing them.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    [ContentProperty("Diagram")]
    public class ChartControl : ContentControl
    {
        public ChartControl()
        {
            Diagram = new XYDiagram2D();
            Loaded += (s, e) => Animate();
        }

        public Diagram Diagram { get; set; }

        /// <summary>
        /// Asked while the mouse moves over the chart; the cursor a handler sets is shown.
        /// </summary>
        public event EventHandler<QueryChartCursorEventArgs> QueryChartCursor;

        /// <summary>
        /// Shows the series as they are now (the real chart animates them in).
        /// </summary>
        public void Animate()
        {
            var panel = new StackPanel();
            foreach (Series series in Diagram.Series)
            {
                var pie = series as PieSeries;
                string title = pie != null && pie.Titles.Count > 0 ? Convert.ToString(pie.Titles[0].Content) : series.DisplayName;
                panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 6, 0, 2) });
                string pattern = series.Label != null && !string.IsNullOrEmpty(series.Label.TextPattern) ? series.Label.TextPattern : "{A}: {V}";
                foreach (SeriesPoint point in series.Points)
                {
                    string argument = point.Argument is DateTime ? ((DateTime)point.Argument).ToShortDateString() : Convert.ToString(point.Argument);
                    var text = new TextBlock { Text = pattern.Replace("{A}", argument).Replace("{V}", point.Value.ToString()), Tag = point };
                    if (series.Label != null && series.Label.FontSize > 0)
                    {
                        text.FontSize = series.Label.FontSize;
                    }
                    panel.Children.Add(text);
                }
            }
            Content = new ScrollViewer { Content = panel };
        }

        /// <summary>
        /// The point shown at position (relative to the chart), or a hit info whose SeriesPoint is null.
        /// </summary>
        public ChartHitInfo CalcHitInfo(Point position)
        {
            var element = InputHitTest(position) as DependencyObject;
            while (element != null && element != this)
            {
                var fe = element as FrameworkElement;
                if (fe != null && fe.Tag is SeriesPoint)
                {
                    return new ChartHitInfo((SeriesPoint)fe.Tag);
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return new ChartHitInfo(null);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var handler = QueryChartCursor;
            if (handler != null)
            {
                var args = new QueryChartCursorEventArgs(e.GetPosition(this));
                handler(this, args);
                Cursor = args.Cursor;
            }
        }
    }

    public class ChartHitInfo
    {
        public ChartHitInfo(SeriesPoint seriesPoint)
        {
            SeriesPoint = seriesPoint;
        }

        public SeriesPoint SeriesPoint { get; private set; }
    }

    public class QueryChartCursorEventArgs : EventArgs
    {
        public QueryChartCursorEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; private set; }

        public Cursor Cursor { get; set; }
    }
}
