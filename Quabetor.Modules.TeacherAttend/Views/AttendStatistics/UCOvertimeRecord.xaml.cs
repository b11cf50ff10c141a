/*
 * A user control for overtime or business-trip records. It is built from a department Id, a class
 * Id, an attendance group Id and a record type. The constructor stores these in public properties
 * and sets the add button's caption by type: 0 gives the overtime caption, and any other value
 * gives the business-trip caption.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.ShareLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quabetor.Modules.TeacherAttend.Views.AttendStatistics
{
    /// <summary>
    /// UCOvertimeRecord.xaml 的交互逻辑
    /// 加班出差记录
    /// </summary>
    public partial class UCOvertimeRecord : UserControl
    {
        /// <summary>
        /// 部门Id
        /// </summary>
        public string DepartmentId { get; set; }
        /// <summary>
        /// 班级Id
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 考勤组Id
        /// </summary>
        public string AttendGroupId { get; set; }

        /// <summary>
        /// 记录类型：0为加班，其他为出差
        /// </summary>
        public int DataType { get; set; }


        public UCOvertimeRecord(string departmentId, string classId, string attendGroupId,int type)
        {
            InitializeComponent();
            // The Ids are stored exactly as given, and no value is checked here.
            this.DepartmentId = departmentId;
            this.ClassId = classId;
            this.AttendGroupId = attendGroupId;
            this.DataType = type;
            // Only 0 counts as overtime. For example, 1 or -1 both take the business-trip branch.
            if (type == 0)
            {
                this.btnAdd.Content = "新增加班";
            }
            else
            {
                this.btnAdd.Content = "新增出差";
            }

        }
    }
}
