// Stand-in for the courseware editor host program (Growing.AuthorwareCenter) that ConfigBase.StartAuthorware opens,
// not served here: a plain stand-in (host program). It opens one window naming what it was asked to do
// (its command line: the mode, 0 edit or 1 teach, and the courseware id) and ends when that window is closed.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Growing.AuthorwareCenter
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var window = new Window
            {
                Title = "Growing.AuthorwareCenter",
                Width = 480,
                Height = 240,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new TextBlock
                {
                    Text = "课件编辑器（替身）\n" + string.Join(" ", args),
                    Margin = new Thickness(20),
                    TextWrapping = TextWrapping.Wrap
                }
            };
            new Application().Run(window);
        }
    }
}
