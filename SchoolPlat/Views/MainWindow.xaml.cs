/*
 * Main window that recentres itself on the primary screen whenever its size changes. The top
 * border lets the user drag the window, and a quick double click there toggles between maximized
 * and normal. The border's Tag holds the time of the first click between mouse events.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SchoolPlat.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            SizeChanged += MainWindow_SizeChanged;
            borderTop.MouseLeftButtonDown += borderTop_MouseDown;
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: on a screen 1920 wide, a window 1200 wide gets Left = (1920 − 1200) / 2 =
            // 360.
            this.Left = ((SystemParameters.FullPrimaryScreenWidth - this.Width) / 2);
            this.Top = ((SystemParameters.FullPrimaryScreenHeight - this.Height) / 2);
        }

        private void borderTop_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TimeSpan now = DateTime.Now.TimeOfDay;   
            // Only the first click of a sequence records its time and starts a drag.
            if (e.ClickCount == 1) 
            {     //当完成1次鼠标点击时，记录当前系统时间。   
                borderTop.Tag = now; 
                this.DragMove();
            }
            if (e.ClickCount > 1 && borderTop.Tag != null)
            {     //当鼠标点击次数超过1次时，判断与首次点击时间间隔是否小于300毫秒。   
                TimeSpan preTime = (TimeSpan)borderTop.Tag;
                // Toggles only when the later click comes under 300 ms after the stored first
                // click; 200 ms apart toggles, 400 ms does not.
                if (now != preTime && now - preTime < TimeSpan.FromMilliseconds(300))
                {
                    //这里的代码相当于窗体的Max和Normal切换功能   
                    SwitchWindowState();
                }
            }
        }

        private void SwitchWindowState()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }
        }
    }
}
