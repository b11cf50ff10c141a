/*
 * Hosts a user control in a window that matches its owner and slides the content in and out
 * horizontally. On load the grid animates from an offset of its own width to zero. The close
 * button raises ClickClose so subscribers can cancel; otherwise the grid slides back out and the
 * window closes when that animation completes, after which the owner is activated.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IxroVo.ShareLibrary.Views
{
    public partial class TemplateWindow : Window
    {
        public TemplateWindow()
        {
            InitializeComponent();
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);
            this.Loaded += new RoutedEventHandler(TemplateWindow_Loaded);
            Closed += new EventHandler(TemplateWindow_Closed);
        }

        void TemplateWindow_Closed(object sender, EventArgs e)
        {
            this.Owner.Activate();
        }
        /// <summary>
        /// Tag gives the hosted control a reference back to this window.
        /// </summary>
        public void AddChild(UserControl iElement)
        {
            iElement.Tag = this;
            border.Child = iElement;
        }

        private void TemplateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Requires Owner to be set before the window is shown; the window copies the owner's
            // state, position and size.
            WindowState = this.Owner.WindowState;
            Top = Owner.Top;
            Left = Owner.Left;
            Width = Owner.ActualWidth;
            Height = Owner.ActualHeight;

            DoubleAnimation daStart = new DoubleAnimation(grid.Width, 0, TimeSpan.FromMilliseconds(200));

            grid.RenderTransform.BeginAnimation(TranslateTransform.XProperty, daStart);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Cancel starts false; any ClickClose subscriber may set it true to keep the window
            // open.
            CancelEventArgs arg = new CancelEventArgs(false);
            OnClickClose(arg);
            if (!arg.Cancel)
            {
                ScreenTranslate(grid.Width);
            }
        }

        private void ScreenTranslate(double iTranslateX)
        {
            DoubleAnimation daTranslate = new DoubleAnimation(iTranslateX, TimeSpan.FromMilliseconds(200));
            daTranslate.Completed += new EventHandler(da_Completed);
            // HoldEnd keeps the grid at its final offset until Close runs, so it does not snap
            // back.
            daTranslate.FillBehavior = FillBehavior.HoldEnd;
            grid.RenderTransform.BeginAnimation(TranslateTransform.XProperty, daTranslate);
        }

        void da_Completed(object sender, EventArgs e)
        {
            Close();
        }

        public event CancelEventHandler ClickClose;
        public void OnClickClose(CancelEventArgs arg)
        {
            if (ClickClose != null)
            {
                ClickClose(this, arg);
            }
        }
    }
}
