/*
 * Window holding one attendance group's settings as public properties that a caller fills or
 * reads: id, name, chosen work times, loop rule, holiday-work flag and leaders. Its constructors
 * only load the XAML and optionally store the id.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Role;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// EditAttendGroupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditAttendGroupWindow : Window
    {
        public EditAttendGroupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the id is
        /// stored. The lists stay null and IsWorkInHoliday stays false until they are assigned.
        /// </summary>
        public EditAttendGroupWindow(string id)
            : this()
        {
            AttendGroupId = id;
        }

        #region 属性

        public string AttendGroupId { get; set; }

        public string AttendGroupName { get; set; }

        public List<DicModel> SelectedWorkTimes { get; set; }

        public E_LoopRule LoopRule { get; set; }

        public bool IsWorkInHoliday { get; set; }

        public List<DicModel> SelectedGroupLeaders { get; set; }

        #endregion
    }
}
