/*
 * User control for the holiday list whose code-behind only loads its XAML; it wires no handlers
 * and sets no data context here.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models.Holiday;
using Quabetor.Modules.Setting.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.Setting.Views.Holiday
{
    /// <summary>
    /// UCHolidayList.xaml 的交互逻辑
    /// </summary>
    public partial class UCHolidayList : UserControl
    {
        /// <summary>
        /// 默认构造
        /// </summary>
        public UCHolidayList()
        {
            InitializeComponent();
        }
    }
}
