using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.Account;
using Quabetor.HttpRequest.Models;
using System.Windows;

namespace Quabetor.Modules.Setting.Views.SchoolInfo
{
    /// <summary>
    /// 修改设备码窗体
    /// </summary>
    public partial class UpdateMachineWindow : Window
    {
        public UpdateMachineWindow()
        {
            // Only the XAML is loaded; no button handlers are attached here: close and OK run the
            // view model's commands bound in the XAML.
            InitializeComponent();
        }
    }
}
