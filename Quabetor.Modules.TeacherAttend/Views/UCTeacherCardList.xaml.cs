/*
 * Loads the teacher card list control. When the configuration says identity cards are used, it
 * collapses the reset-card button and the card-issue device area.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.ShareLibrary.ViewModels;
using IxroVo.ShareLibrary.Views;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views
{
    /// <summary>
    /// UCTeacherCardList.xaml 的交互逻辑
    /// </summary>
    public partial class UCTeacherCardList : UserControl
    {
        public UCTeacherCardList()
        {
            InitializeComponent();

            // 用身份证的设备无发卡，隐藏发卡按钮中的【重置卡片】
            if (ConfigBase.UseIdentityCard)
            {
                this.btnReset.Visibility = Visibility.Collapsed;
                // Collapsed, unlike Hidden, also frees the layout space these elements would take.
                // The check runs only once, at construction.
                this.ucIssueCardDevice.Visibility = Visibility.Collapsed;
            }
        }
    }
}
