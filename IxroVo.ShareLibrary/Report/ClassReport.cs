/*
 * A single unheaded section listing each class with its grade, teacher count and student count.
 */
using Quabetor.HttpRequest.Models.ClassInfo;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 班级列表（title 为学年名称）
    /// </summary>
    public class ClassReport : ReportBase
    {
        /// <summary>
        /// The title passed in is prefixed to the fixed report name, so "X" becomes "X班级列表".
        /// </summary>
        public ClassReport(string title, List<ClassListModel> list)
            : base(string.Format("{0}班级列表", title))
        {
            AddSection(string.Empty, new[] { "年级", "班级", "教师数", "学生数" }, list,
                p => new object[] { p.GradeName, p.ClassName, p.TeacherNum, p.StudentNum });
        }
    }
}
