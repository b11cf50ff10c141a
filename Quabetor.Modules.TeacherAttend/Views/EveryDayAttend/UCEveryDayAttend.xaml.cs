/*
 * Code-behind for the daily attendance user control. It only loads the markup and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Quabetor.HttpRequest.Models.TeacherAttend;

namespace Quabetor.Modules.TeacherAttend.Views.EveryDayAttend
{
    /// <summary>
    /// UCEveryDayAttend.xaml 的交互逻辑
    /// </summary>
    public partial class UCEveryDayAttend : UserControl
    {
        public UCEveryDayAttend()
        {
            InitializeComponent();
        }
    }
}
