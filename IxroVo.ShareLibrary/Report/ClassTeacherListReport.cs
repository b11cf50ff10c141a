/*
 * A single unheaded section with one row per teacher, showing class, contact details, department,
 * position and note. The title is used as the report name.
 */
using Quabetor.HttpRequest.Models.ClassInfo;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 班级教师列表
    /// </summary>
    public class ClassTeacherListReport : ReportBase
    {
        public ClassTeacherListReport(string title, List<TeacherListReportModel> list)
            : base(title)
        {
            AddSection(string.Empty, new[] { "班级", "姓名", "性别", "电话", "部门", "职务", "备注" }, list,
                p => new object[] { p.ClassName, p.TeacherName, p.Sex, p.Phone, p.Department, p.ClassPosition, p.Note });
        }
    }
}
