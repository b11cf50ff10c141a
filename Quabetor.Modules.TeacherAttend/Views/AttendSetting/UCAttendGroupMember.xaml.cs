/*
 * User control for one attendance group's members. It keeps the group id it was built with and
 * lets code raise GroupMemberChanged with a member count for any subscribers.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// UCAttendGroupMember.xaml 的交互逻辑
    /// </summary>
    public partial class UCAttendGroupMember : UserControl
    {
        /// <summary>
        /// Starts as an empty string, but the constructor overwrites it with whatever id is passed,
        /// including null.
        /// </summary>
        private string m_attendGroupId = string.Empty;

        public UCAttendGroupMember(string groupId)
        {
            InitializeComponent();

            AttendGroupId = groupId;
        }

        public string AttendGroupId
        {
            get { return m_attendGroupId; }
            set { m_attendGroupId = value; }
        }

        public delegate void GroupMemberChangedHandler(object sender, int count);
        public event GroupMemberChangedHandler GroupMemberChanged;

        /// <summary>
        /// Public, so outside code can raise the event as well. When nothing is subscribed, the
        /// null check makes this a no-op; handlers receive this control as sender.
        /// </summary>
        public void OnGroupMemberChanged(int count)
        {
            if (GroupMemberChanged != null)
                GroupMemberChanged(this, count);
        }
    }
}
