/*
 * Hosts the evaluation list view; the constructor only builds the XAML content, so all behaviour
 * lives in the markup and whatever it binds to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IxroVo.ControlLibrary;
using System.Windows.Media.Media3D;
using IxroVo.ShareLibrary;
using Quabetor.Modules.TeachManage.ViewModels.TeachAppraise;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.TeachManage.Views.TeachAppraise
{
    /// <summary>
    /// UCEvaluationList.xaml 的交互逻辑
    /// </summary>
    public partial class UCEvaluationList
    {
        public UCEvaluationList()
        {
            InitializeComponent();
        }
    }
}
