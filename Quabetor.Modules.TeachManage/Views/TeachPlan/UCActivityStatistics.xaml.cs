/*
 * Shows activity statistics, including a pie chart whose slices pop out or back when clicked.
 * Mouse down records a timestamp; mouse up checks that the press was shorter than CLICKDELTA and
 * that a series point was hit, then animates that point's exploded distance. The cursor query
 * shows a hand over any point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using IxroVo.ControlLibrary;
using System.Windows.Media.Media3D;
using IxroVo.ShareLibrary;
using Quabetor.Modules.TeachManage.ViewModels.TeachPlan;
using DevExpress.Xpf.Charts;

namespace Quabetor.Modules.TeachManage.Views.TeachPlan
{
    /// <summary>
    /// UCActivityStatistics.xaml 的交互逻辑
    /// </summary>
    public partial class UCActivityStatistics
    {
        public UCActivityStatistics()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Milliseconds; a press lasting 200 or more is not treated as a click.
        /// </summary>
        private const int CLICKDELTA = 200;
        private DateTime mouseDownTime;

        private void chart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownTime = DateTime.Now;
        }

        private void chart_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = chartFieldPie.CalcHitInfo(e.GetPosition(chartFieldPie));

            // If MouseUp arrives with no earlier MouseDown, mouseDownTime is still
            // DateTime.MinValue, so the span is huge and the release is ignored.
            if (hitInfo == null || hitInfo.SeriesPoint == null || !IsClick(DateTime.Now))
                return;

            var explodedDistance = PieSeries.GetExplodedDistance(hitInfo.SeriesPoint);
            var storyboard = new Storyboard();
            var animation = new DoubleAnimation();
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            // Toggles the slice: any distance above 0 returns it to 0, while a flat slice moves
            // out to 0.3.
            animation.To = explodedDistance > 0 ? 0.0 : 0.3;
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(animation, hitInfo.SeriesPoint);
            Storyboard.SetTargetProperty(animation, new PropertyPath(PieSeries.ExplodedDistanceProperty));

            storyboard.Begin();
        }

        private void chart_QueryChartCursor(object sender, QueryChartCursorEventArgs e)
        {
            var hitInfo = chartFieldPie.CalcHitInfo(e.Position);
            if (hitInfo != null && hitInfo.SeriesPoint != null)
                e.Cursor = Cursors.Hand;
        }

        private bool IsClick(DateTime mouseUpTime)
        {
            TimeSpan ts = mouseUpTime - mouseDownTime;
            return ts.TotalMilliseconds < CLICKDELTA;
        }
    }
}
