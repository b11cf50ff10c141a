/*
 * Request and response data for managing teachers: adding a teacher, assigning a class, leaving,
 * restoring, detail and list views. TeacherInfoModel nests its class history as
 * TeacherClassListModel items. Only TeacherListModel is a view model, and opt-in serialization
 * keeps its IsSelected flag out of the JSON.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models;

namespace Quabetor.HttpRequest.Models.TeacherInfo
{
    #region 添加教师任教班级信息
    /// <summary>
    /// Assigns a teacher to a class in a position from ChangeDate. The position is a numeric id
    /// while the class id is a string.
    /// </summary>
    public class AddTeacherClassModel
    {
        /// <summary>
        /// 老师ID
        /// </summary>
        public string TeacherId { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string NewClassId { get; set; }
        /// <summary>
        /// 职位ID
        /// </summary>
        public int PositionId { get; set; }
        /// <summary>
        /// 任教班级的日期
        /// </summary>
        public DateTime ChangeDate { get; set; }
    }
    #endregion

    #region 添加教师
    /// <summary>
    /// Request body for adding a teacher. ClassPositionId is numeric, like PositionId in
    /// AddTeacherClassModel.
    /// </summary>
    public class AddTeacherModel
    {
        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
        public string Sex { get; set; }
        public string SchoolId { get; set; }
        public string DepartmentId { get; set; }
        public string SchoolDutyName { get; set; }
        public string ClassId { get; set; }
        public int ClassPositionId { get; set; }
        public string RoleId { get; set; }
        public string Phone { get; set; }
    }
    #endregion

    #region 老师离职
    /// <summary>
    /// Sent when a teacher leaves. RestoreTeacherModel below reverses it and adds the SchoolId to
    /// restore into.
    /// </summary>
    public class LeaveTeacherModel
    {
        public string TeacherId { get; set; }
        /// <summary>
        /// 离职日期
        /// </summary>
        public DateTime LeaveDate { get; set; }
        /// <summary>
        /// 操作人账号ID
        /// </summary>
        public string UserId { get; set; }
    }
    #endregion

    #region 老师复职
    public class RestoreTeacherModel
    {
        public string TeacherId { get; set; }
        public string SchoolId { get; set; }
        public DateTime RestoreDate { get; set; }
    }
    #endregion

    #region 教师信息详情
    /// <summary>
    /// Detail view of a teacher. ClassList is the teaching history, with one TeacherClassListModel
    /// per school, year and class period.
    /// </summary>
    public class TeacherInfoModel
    {
        public string TeacherId { get; set; }
        public string GrowingNo { get; set; }
        public string TeacherName { get; set; }
        public string Sex { get; set; }
        public string Phone { get; set; }
        public string HeadPhoto { get; set; }
        public string ClassName { get; set; }
        public string DepartmentName { get; set; }
        public string RoleName { get; set; }
        public string DutyName { get; set; }
        public List<TeacherClassListModel> ClassList { get; set; }
    }

    public class TeacherClassListModel
    {
        public string SchoolId { get; set; }
        public string SchoolName { get; set; }
        public string DutyName { get; set; }
        public string YearName { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// Both dates are nullable, so code must check HasValue before using either one.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
    #endregion

    #region 教师列表
    /// <summary>
    /// Opt-in serialization reads and writes every attributed property and leaves out IsSelected,
    /// which only tracks selection in a list. CurrentStatus is read into the E_Teacher_Status enum.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class TeacherListModel : GalaSoft.MvvmLight.ViewModelBase
    {
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string TeacherId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string GrowingNo { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string TeacherName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string Sex { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string Phone { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string RoleName { get; set; }
        /// <summary>
        /// IsSuperAdmin is an int flag separate from IsManage.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute]
        public int IsSuperAdmin { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string DepartmentName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string ClassName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public E_Teacher_Status CurrentStatus { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public DateTime AddDate { get; set; }
        /// <summary>
        /// 是否是管理员（不等于0为管理员）
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute]
        public int IsManage { get; set; }

        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; this.RaisePropertyChanged("IsSelected"); }
        }
    }
    #endregion
}
