using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using IxroVo.ShareLibrary.Models.TeachManage;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest;

namespace Quabetor.Modules.TeachManage.Views.DutyItem
{
    /// <summary>
    /// 岗位详细信息
    /// </summary>
    public partial class UCDutyItems : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UCDutyItems()
        {
            // Only wires up the XAML; the progress bar named ixrovoProgressBar is the control's
            // sole content and starts as declared in markup.
            InitializeComponent();
        }
    }
}
