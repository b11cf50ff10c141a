/*
 * A single unheaded section with one row per teacher, showing sex, phone, department, class and
 * role. The title is used as the report name.
 */
using Quabetor.HttpRequest.Models.TeacherInfo;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 教师列表
    /// </summary>
    public class TeacherListReport : ReportBase
    {
        public TeacherListReport(string title, List<TeacherListModel> list)
            : base(title)
        {
            AddSection(string.Empty, new[] { "姓名", "性别", "电话", "部门", "班级", "角色" }, list,
                p => new object[] { p.TeacherName, p.Sex, p.Phone, p.DepartmentName, p.ClassName, p.RoleName });
        }
    }
}
