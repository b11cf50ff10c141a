using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Account
{
    /// <summary>
    /// Signed-in teacher's context: school, current year and semester, feature switches and
    /// home-page modules.
    /// </summary>
    public class AccountModel
    {
        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
        public string HeadPhoto { get; set; }
        public string DepartmentName { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public string SchoolId { get; set; }
        public string SchoolName { get; set; }
        public string SchoolLogo { get; set; }
        public string DepartmentId { get; set; }
        public string CurrentYearId { get; set; }
        public string CurrentYearName { get; set; }
        /// <summary>
        /// 开学时间
        /// </summary>
        public DateTime CurrentYearStartDate { get; set; }
        /// <summary>
        /// 放假时间
        /// </summary>
        public DateTime CurrentYearEndDate { get; set; }
        /// <summary>
        /// 是否是超级管理员，值为 0｜1
        /// </summary>
        public int IsSuperAdmin { get; set; }
        /// <summary>
        /// 班级动态加载 URL
        /// </summary>
        public string ClassDynamicUrl { get; set; }
        /// <summary>
        /// Stays null when the response omits it, like the other URL fields here.
        /// </summary>
        public string SchoolNewUrl { get; set; }
        /// <summary>
        /// 需求反馈URL
        /// </summary>
        public string QuestionnaireUrl { get; set; }
        /// <summary>
        /// 课件编辑器url
        /// </summary>
        public string QuabetorEditorUrl { get; set; }
        /// <summary>
        /// 首页模块对象
        /// </summary>
        public List<PermissionModel> PermissionList { get; set; }
        /// <summary>
        /// 教师角色类型，       1=包班制主教师    2=科任教师   3=班主任  
        /// 班级管理根据此角色区分操作权限
        /// </summary>
        public int TeachRoleType { get; set; }
        /// <summary>
        /// 年级组长的管理年级
        /// </summary>
        public string ManageGradeLevels { get; set; }
        /// <summary>
        /// 当前学期id
        /// </summary>
        public string CurrentSemesterId { get; set; }
        /// <summary>
        /// 当前学期名称
        /// </summary>
        public string CurrentSemesterName { get; set; }
        /// <summary>
        /// 当前学期开始时间
        /// </summary>
        public DateTime CurrentSemesterStartDate { get; set; }
        /// <summary>
        /// 当前学期结束时间
        /// </summary>
        public DateTime CurrentSemesterEndDate { get; set; }
        /// <summary>
        /// 是否启用 10 位卡号
        /// </summary>
        public bool UseTenBitCardNo { get; set; }
        /// <summary>
        /// 是否启用身份证号
        /// </summary>
        public bool UseIdentityCard { get; set; }
    }
}
