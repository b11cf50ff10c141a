/*
 * The constructor only calls InitializeComponent, so the control's content and bindings come from
 * its XAML markup.
 */
using IxroVo.CoreLibrary;
using IxroVo.ShareLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Models;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime
{
    /// <summary>
    /// UCArrangeWorkTime.xaml 的交互逻辑
    /// </summary>
    public partial class UCArrangeWorkTime : UserControl
    {
        public UCArrangeWorkTime()
        {
            InitializeComponent();
        }
    }
}
