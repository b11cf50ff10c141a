/*
 * Builds one section per class, headed by the class name. Each student becomes a row with ID,
 * name, sex, birthday, phone, relation and note.
 */
using Quabetor.HttpRequest.Models.ClassInfo;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 学生列表，每个班级一节
    /// </summary>
    public class StudentListReport : ReportBase
    {
        public StudentListReport(List<StudentListReportModel> list)
            : base("学生列表")
        {
            foreach (var item in list)
            {
                // Birthday and the other values are passed unformatted, so their default string
                // form is what gets printed.
                AddSection(item.ClassName, new[] { "学号", "姓名", "性别", "出生日期", "联系电话", "关系", "备注" }, item.StudentList,
                    p => new object[] { p.StudentNo, p.StudentName, p.Sex, p.Birthday, p.Phone, p.RelationName, p.Note });
            }
        }
    }
}
