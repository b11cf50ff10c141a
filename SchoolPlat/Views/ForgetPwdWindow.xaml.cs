/*
 * Drives a password-reset wizard by choosing which one of four grids is visible: step 1, step 2,
 * success or failure. The step indicators are recoloured to match. Each public method hides the
 * other three grids and shows one, and callers decide the order. SetResourceReference keeps a
 * brush tied to the NormalBrush resource, so it follows theme changes. The gradients are built
 * from a colour read once, so they keep the colour in effect when they were built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SchoolPlat.Views
{
    /// <summary>
    /// ForgetPwdWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ForgetPwdWindow : Window
    {
        public ForgetPwdWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns Transparent if NormalBrush is missing or is not a SolidColorBrush, so the
        /// gradients then fade in from transparent.
        /// </summary>
        private Color GetNormalColor()
        {
            var brush = this.TryFindResource("NormalBrush") as SolidColorBrush;
            return brush != null ? brush.Color : Colors.Transparent;
        }

        /// <summary>
        /// 下一步
        /// </summary>
        public void Next()
        {
            this.gridStep1.Visibility = Visibility.Hidden;
            this.gridSuccess.Visibility = Visibility.Hidden;
            this.gridFail.Visibility = Visibility.Hidden;

            this.gridStep2.Visibility = Visibility.Visible;

            this.bdStep2.SetResourceReference(Border.BackgroundProperty, "NormalBrush");
            this.rectStep1.SetResourceReference(Shape.FillProperty, "NormalBrush");
            // The start point (0, 0.5) and end point (1, 0.5) make the gradient run left to right,
            // from the theme colour to the fixed colour.
            this.rectStep2.Fill = new LinearGradientBrush(GetNormalColor(), (Color)ColorConverter.ConvertFromString("#e7eaed"), new Point(0, 0.5), new Point(1, 0.5));
        }

        /// <summary>
        /// 重置成功
        /// </summary>
        public void Success()
        {
            this.gridStep1.Visibility = Visibility.Hidden;
            this.gridStep2.Visibility = Visibility.Hidden;
            this.gridFail.Visibility = Visibility.Hidden;

            this.gridSuccess.Visibility = Visibility.Visible;

            this.bdStep3.SetResourceReference(Border.BackgroundProperty, "NormalBrush");
            // Success and Fail both mark step 3 as reached and differ only in the grid shown and
            // this text.
            this.txtComplated.Text = "重置成功";
            this.rectStep2.SetResourceReference(Shape.FillProperty, "NormalBrush");
        }

        /// <summary>
        /// 重置失败
        /// </summary>
        public void Fail()
        {
            this.gridStep1.Visibility = Visibility.Hidden;
            this.gridStep2.Visibility = Visibility.Hidden;
            this.gridSuccess.Visibility = Visibility.Hidden;

            this.gridFail.Visibility = Visibility.Visible;

            this.bdStep3.SetResourceReference(Border.BackgroundProperty, "NormalBrush");
            this.txtComplated.Text = "重置失败";
            this.rectStep2.SetResourceReference(Shape.FillProperty, "NormalBrush");
        }

        /// <summary>
        /// Goes back to step 2 after a failure. It resets the step-3 indicator and its text, clears
        /// both password boxes and restores the earlier indicator fills.
        /// </summary>
        public void Retry()
        {
            this.gridStep1.Visibility = Visibility.Hidden;
            this.gridSuccess.Visibility = Visibility.Hidden;
            this.gridFail.Visibility = Visibility.Hidden;

            this.gridStep2.Visibility = Visibility.Visible;

            this.bdStep3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dadada"));
            this.txtComplated.Text = "重置完成";

            this.pBoxPwd.Password = string.Empty;
            this.pBoxPwdAgain.Password = string.Empty;

            this.rectStep1.Fill = new LinearGradientBrush(GetNormalColor(), (Color)ColorConverter.ConvertFromString("#e7eaed"), new Point(0, 0.5), new Point(1, 0.5));
            this.rectStep2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e7eaed"));
        }
    }
}
