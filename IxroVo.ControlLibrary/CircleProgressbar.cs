/*
 * Draws a progress ring by rebuilding the geometry of the template's arc path from Percent, and
 * redraws whenever Percent changes or the template is applied. Title has no change callback and is
 * only stored. Before the template is applied UpdateArc returns without drawing, and
 * OnApplyTemplate then draws the current value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 圆形进度条：圆环上画出已完成的弧，中间显示标题（如“上传中”）和百分比
    /// </summary>
    [TemplatePart(Name = "PART_Arc", Type = typeof(Path))]
    public class CircleProgressbar : Control
    {
        /// <summary>
        /// 圆环的圆心与半径，与 Generic.xaml 中 100x100 的画布一致
        /// </summary>
        private const double Center = 50;
        private const double Radius = 45;

        private Path arcPath;

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(CircleProgressbar), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PercentProperty =
            DependencyProperty.Register("Percent", typeof(double), typeof(CircleProgressbar), new PropertyMetadata(0.0, OnPercentChanged));

        static CircleProgressbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircleProgressbar), new FrameworkPropertyMetadata(typeof(CircleProgressbar)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 完成的百分比，0 到 100
        /// </summary>
        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        /// <summary>
        /// These behave the same as setting the properties directly, so SetPercent also triggers
        /// the redraw through OnPercentChanged.
        /// </summary>
        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetPercent(double percent)
        {
            Percent = percent;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            arcPath = GetTemplateChild("PART_Arc") as Path;
            UpdateArc();
        }

        private static void OnPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CircleProgressbar)d).UpdateArc();
        }

        /// <summary>
        /// 从顶端顺时针画出 Percent 对应的弧；满 100 时画到差一点闭合，否则起点终点重合画不出弧
        /// </summary>
        private void UpdateArc()
        {
            if (arcPath == null)
            {
                return;
            }
            // Values below 0 become 0, where the end point equals the start and no arc shows.
            // Values above 99.99 are treated as 99.99.
            double percent = Math.Max(0, Math.Min(Percent, 99.99));
            // The angle is in radians, measured clockwise from the top. 25 gives π/2 and an end
            // point of (95, 50); 75 gives 3π/2 and an end point of (5, 50).
            double angle = percent / 100 * 2 * Math.PI;
            PathFigure figure = new PathFigure { StartPoint = new Point(Center, Center - Radius) };
            // isLargeArc is true past 50 percent so the segment goes the long way round. Without
            // it, 75 would draw the short quarter arc instead.
            figure.Segments.Add(new ArcSegment(new Point(Center + Radius * Math.Sin(angle), Center - Radius * Math.Cos(angle)),
                new Size(Radius, Radius), 0, percent > 50, SweepDirection.Clockwise, true));
            arcPath.Data = new PathGeometry(new[] { figure });
        }
    }
}
