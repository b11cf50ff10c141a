/*
 * Request and list models for school departments; the list form drops SchoolId and adds each
 * department's teacher count.
 */
namespace Quabetor.HttpRequest.Models.TeacherInfo
{
    #region   机构部门
    public class AddSchoolDepartmentModel
    {
        public string Id { get; set; }
        public string DepartmentName { get; set; }
        public int OrderNum { get; set; }
        public string SchoolId { get; set; }
    }

    public class SchoolDepartmentListModel
    {
        public string Id { get; set; }
        public string DepartmentName { get; set; }
        public int OrderNum { get; set; }
        public int TeacherNum { get; set; }
    }
    #endregion
}
