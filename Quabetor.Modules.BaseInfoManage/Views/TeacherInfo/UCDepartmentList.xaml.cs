/*
 * Code-behind for the department list control. The constructor only loads the XAML and adds no
 * handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// UCDepartmentList.xaml 的交互逻辑
    /// </summary>
    public partial class UCDepartmentList : UserControl
    {
        public UCDepartmentList()
        {
            InitializeComponent();
        }
    }
}
