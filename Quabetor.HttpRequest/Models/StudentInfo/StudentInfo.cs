using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models.StudentAttend;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.StudentInfo
{
    /// <summary>
    /// 学生信息实体
    /// </summary>
    public class AddStudentModel
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }
        /// <summary>
        /// 班级Id
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 学生姓名
        /// </summary>
        public string StudentName { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 出生日期
        /// </summary>
        public DateTime Birthday { get; set; }
        /// <summary>
        /// 入学日期
        /// </summary>
        public DateTime JoinDate { get; set; }
        /// <summary>
        /// 关系人列表
        /// </summary>
        public List<AddRelationModel> RelationList { get; set; }
    }
    /// <summary>
    /// 关系人实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AddRelationModel : ViewModelBase
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty]
        public string StudentId { get; set; }
        /// <summary>
        /// Only [JsonProperty] members are serialized on this class. IsSelected and the base
        /// ViewModelBase members are excluded.
        /// </summary>
        private int isMain;
        /// <summary>
        /// 是否主监护人(1是2不是)
        /// </summary>
        [JsonProperty]
        public int IsMain
        {
            // The summary above documents 1 as main guardian and 2 as not. The field starts at 0,
            // which matches neither, until it is set.
            get { return isMain; }
            set
            {
                // The value is stored before notifying, so listeners read the new state.
                isMain = value;
                RaisePropertyChanged("IsMain");
            }
        }
        private string relationName;
        /// <summary>
        /// 关系人名称
        /// </summary>
        [JsonProperty]
        public string RelationName
        {
            get { return relationName; }
            set
            {
                relationName = value;
                RaisePropertyChanged("RelationName");
            }
        }
        private string phone;
        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty]
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                RaisePropertyChanged("Phone");
            }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
    /// <summary>
    /// 添加学生结果实体
    /// </summary>
    public class AddStudentResultModel
    {
        /// <summary>
        /// When IsSuccess is false, SimilarStudentInfo may describe an existing student. Consumers
        /// should check it for null before use.
        /// </summary>
        public bool IsSuccess { get; set; }
        public string Msg { get; set; }
        public SimilarStudentInfoModel SimilarStudentInfo { get; set; }
    }
    /// <summary>
    /// 重复添加学生实体
    /// </summary>
    public class SimilarStudentInfoModel
    {
        /// <summary>
        /// SimilarStudentInfoModel binds every public property by name.
        /// </summary>
        public string StudentId { get; set; }
        public string StudentName { get; set; }
        public string SchoolName { get; set; }
        public string RelationName { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// RelationDate is not nullable, so a missing value deserializes as DateTime.MinValue.
        /// </summary>
        public DateTime RelationDate { get; set; }
    }
    /// <summary>
    /// 学生升班实体
    /// </summary>
    public class JoinNewClassModel
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public string StudentId { get; set; }
        /// <summary>
        /// 学年Id
        /// </summary>
        public string NewYearId { get; set; }
        /// <summary>
        /// 新班级Id
        /// </summary>
        public string NewClassId { get; set; }
        /// <summary>
        /// 入班操作调动时间
        /// </summary>
        public DateTime JoinDate { get; set; }
        /// <summary>
        /// 操作人人Id（传登录者Id）
        /// </summary>
        public string UserId { get; set; }
    }
    /// <summary>
    /// 学生离校实体
    /// </summary>
    public class LeaveSchoolModel
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public string StudentId { get; set; }
        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }
        /// <summary>
        /// 离园日期
        /// </summary>
        public DateTime LeaveDate { get; set; }
        /// <summary>
        /// 操作人Id
        /// </summary>
        public string UserId { get; set; }
    }
    /// <summary>
    /// 学生详情 ---添加学生成功后再调接口获取
    /// </summary>
    public class StudentInfoModel
    {
        /// <summary>
        /// 成长号
        /// </summary>
        public string GrowingNo { get; set; }
        /// <summary>
        /// 学生Id
        /// </summary>
        public string StudentId { get; set; }
        /// <summary>
        /// 学生姓名
        /// </summary>
        public string StudentName { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 出生日期
        /// </summary>
        public DateTime Birthday { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPhoto { get; set; }
        /// <summary>
        /// 关系人列表
        /// </summary>
        public List<RelationUserListModel> RelationList { get; set; }
        /// <summary>
        /// 班级列表
        /// </summary>
        public List<StudentClassModel> ClassList { get; set; }
    }
    /// <summary>
    /// 关系人列表
    /// </summary>
    public class RelationUserListModel : ViewModelBase
    {
        /// <summary>
        /// 成长号
        /// </summary>
        public string GrowingNo { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 关系人Id
        /// </summary>
        public string RelationId { get; set; }
        /// <summary>
        /// RelationUserListModel has no OptIn attribute, so all public properties are serialized.
        /// </summary>
        private string relationName;
        /// <summary>
        /// 关系人姓名 
        /// </summary>
        public string RelationName
        {
            get { return relationName; }
            set
            {
                relationName = value;
                RaisePropertyChanged("RelationName");
            }
        }
        private string phone;
        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                RaisePropertyChanged("Phone");
            }
        }
        /// <summary>
        /// The summary above documents 1 as main guardian and 2 as not. The field defaults to 0.
        /// </summary>
        private int isMain;
        /// <summary>
        /// 是否主监护人1是2不是
        /// </summary>
        public int IsMain
        {
            get { return isMain; }
            set
            {
                isMain = value;
                RaisePropertyChanged("IsMain");
            }
        }
        /// <summary>
        /// RelationDate is nullable, so a null value from the service stays null.
        /// </summary>
        private DateTime? relationDate;
        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime? RelationDate
        {
            get { return relationDate; }
            set
            {
                relationDate = value;
                RaisePropertyChanged("RelationDate");
            }
        }
        /// <summary>
        /// 考勤卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 绑定设备数
        /// </summary>
        public int DeviceNum { get; set; }
        /// <summary>
        /// The summary above documents 1 as deletable and 2 as not. The field defaults to 0, which
        /// is neither.
        /// </summary>
        private int isDel;
        /// <summary>
        /// 是否可删除 1 可删除 2 不可删除
        /// </summary>
        public int IsDel
        {
            get { return isDel; }
            set { isDel = value; RaisePropertyChanged("IsDel"); }
        }

    }
    /// <summary>
    /// 学生班级列表
    /// </summary>
    public class StudentClassModel
    {
        /// <summary>
        /// 班级关系Id
        /// </summary>
        public string StudentClassId { get; set; }
        /// <summary>
        /// 学号
        /// </summary>
        public int StudentNo { get; set; }
        /// <summary>
        /// 学生Id
        /// </summary>
        public string StudentId { get; set; }
        /// <summary>
        /// 班级Id
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 学校名称
        /// </summary>
        public string SchoolName { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
    }
    /// <summary>
    /// 学生列表实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StudentListModel : ViewModelBase
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }
        /// <summary>
        /// 学号
        /// </summary>
        [JsonProperty]
        public string StudentNo { get; set; }
        /// <summary>
        /// 学生姓名
        /// </summary>
        [JsonProperty]
        public string StudentName { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty]
        public string Sex { get; set; }
        /// <summary>
        /// 出生日期
        /// </summary>
        [JsonProperty]
        public DateTime Birthday { get; set; }
        /// <summary>
        /// 主监护人
        /// </summary>
        [JsonProperty]
        public string MainParent { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty]
        public string ClassName { get; set; }
        /// <summary>
        /// Status notifies so that a list row updates in place when the status changes.
        /// </summary>
        private E_Student_Status status;
        /// <summary>
        /// 学生状态
        /// </summary>
        [JsonProperty]
        public E_Student_Status Status
        {
            get { return status; }
            set { status = value; RaisePropertyChanged("Status"); }
        }
        /// <summary>
        /// 是否是该用户所创建1是2不是
        /// </summary>
        [JsonProperty]
        public int IsAllowManage { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// IsSelected has no [JsonProperty], so it is excluded under OptIn.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
    }
    /// <summary>
    /// 修改学生信息实体
    /// </summary>
    public class UpdateStudentModel
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public string StudentId { get; set; }
        /// <summary>
        /// 学生姓名
        /// </summary>
        public string StudentName { get; set; }
        /// <summary>
        /// 性别（男、女）
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 出生日期
        /// </summary>
        public DateTime Birthday { get; set; }
    }
}
