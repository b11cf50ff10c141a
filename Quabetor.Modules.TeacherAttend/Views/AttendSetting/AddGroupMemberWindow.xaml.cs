/*
 * Code-behind for a WPF window that loads its XAML layout and exposes a list of teachers that
 * callers can read or assign.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// AddGroupMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddGroupMemberWindow : Window
    {
        public AddGroupMemberWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The constructor never sets this, so it stays null until a caller assigns it.
        /// </summary>
        public List<TeacherModel> SelectedTeachers { get; set; }
    }
}
