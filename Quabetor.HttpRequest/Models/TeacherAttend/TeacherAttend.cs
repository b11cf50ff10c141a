/*
 * Holds the data for staff attendance: shifts scheduled per day, attendance groups, manual sign,
 * leave and duration records, per-day attendance with up to three sign-in and sign-out pairs, card
 * bindings, statistics and shift-time definitions. Classes deriving from ObservableObject raise
 * PropertyChanged from their field-backed setters so bound views refresh. Their auto-properties
 * and the classes not deriving from it raise nothing. Where a class is marked
 * MemberSerialization.OptIn, Json.NET reads and writes only [JsonProperty] members, which keeps
 * view state such as IsSelected, IsDoing and IsChanged out of JSON. EveryDayAttendModel appears
 * once in TeacherAttendModel and as a list in TeacherAttendDetailModel, and it nests three
 * SignModel instances.
 */
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models.StudentAttend;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 排班列表返回实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ArrangeWorkTimelistModel : ObservableObject
    {
        /// <summary>
        /// 排班日期
        /// </summary>
        [JsonProperty]
        public DateTime WorkDate { get; set; }
        /// <summary>
        /// 排班Id
        /// </summary>
        [JsonProperty]
        public string ArrangeWorkTimeId { get; set; }
        /// <summary>
        /// 排班状态
        /// </summary>
        [JsonProperty]
        public E_ArrangeWorkTime_Status ArrangeWorkTimeStatus { get; set; }
        /// <summary>
        /// Only WorkTimeId has a backing field and notifies; WorkDate, WorkTimeName and the status
        /// are auto-properties, so changing them after a view is bound will not refresh it.
        /// </summary>
        private string workTimeId;
        /// <summary>
        /// 工作时段Id
        /// </summary>
        [JsonProperty]
        public string WorkTimeId
        {
            get { return workTimeId; }
            // The field is written before the event is raised so a handler reading WorkTimeId sees
            // the new value; the name string must match the property name exactly or bindings miss
            // the change.
            set { workTimeId = value; RaisePropertyChanged("WorkTimeId"); }
        }
        /// <summary>
        /// 工作时段名称
        /// </summary>
        [JsonProperty]
        public string WorkTimeName { get; set; }
        /// <summary>
        /// 安排过班次状态-前端使用
        /// </summary>
        public bool IsChanged { get; set; }
    }
    /// <summary>
    /// 自动排班实体
    /// </summary>
    public class AutoArrangeWorkTimeModel
    {
        /// <summary>
        /// 考勤组Id
        /// </summary>
        public string AttendGroupId { get; set; }
        /// <summary>
        /// 排班开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 排版结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
    }
    /// <summary>
    /// 手动调班实体
    /// </summary>
    public class ManualArrangleWorkTimeModel
    {
        /// <summary>
        /// 教师Id
        /// </summary>
        public string TeacherId { get; set; }
        /// <summary>
        /// 调班日期
        /// </summary>
        public DateTime? WorkDate { get; set; }
        /// <summary>
        /// 调班时段Id(默认班必传)
        /// </summary>
        public string WorkTimeId { get; set; }
    }
    /// <summary>
    /// 清空排班实体
    /// </summary>
    public class ClearArrangeWorkTimeModel
    {
        /// <summary>
        /// 教师Id集合
        /// </summary>
        public List<string> TeacherIds { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }
    }
    /// <summary>
    /// 考勤组列表实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AttendGrouplistModel : ObservableObject
    {
        /// <summary>
        /// Starts as true, so a group created by Json.NET or by new is selected until something
        /// clears it; IsSelected has no [JsonProperty], so under OptIn JSON never sets it and this
        /// default holds.
        /// </summary>
        private bool isSelected = true;
        /// <summary>
        /// Backing store for MemberCount; nothing in this class keeps it equal to MemberList.Count,
        /// so the two agree only if whatever fills the object sets both.
        /// </summary>
        private int memberCount;
        /// <summary>
        /// View-only flag behind IsDoing, false by default and, lacking [JsonProperty] on its
        /// property, never read from or written to JSON.
        /// </summary>
        private bool isDoing;
        /// <summary>
        /// 考勤组Id
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }
        /// <summary>
        /// 考勤组名称
        /// </summary>
        [JsonProperty]
        public string AttendGroupName { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        [JsonProperty]
        public int MemberCount
        {
            get { return memberCount; }
            set
            {
                // Every assignment raises PropertyChanged, including one that repeats the current
                // value, because the setter does not compare before notifying.
                memberCount = value;
                RaisePropertyChanged("MemberCount");
            }
        }
        /// <summary>
        /// Serialized because of this attribute, but it is a plain auto-property: replacing the
        /// list raises no notification, and adding to it does not change MemberCount.
        /// </summary>
        [JsonProperty]
        public List<DicModel> MemberList { get; set; }
        /// <summary>
        /// 周期规则
        /// </summary>
        [JsonProperty]
        public E_LoopRule LoopRule { get; set; }
        /// <summary>
        /// 节假日是否工作
        /// </summary>
        [JsonProperty]
        public string IsWorkInHoliday { get; set; }
        /// <summary>
        /// 工作时段循环
        /// </summary>
        [JsonProperty]
        public string WorkTimeLoop { get; set; }
        /// <summary>
        /// 考勤组负责人
        /// </summary>
        [JsonProperty]
        public string GroupLeader { get; set; }
        /// <summary>
        /// 是否被选中列表数据
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            // Raising here lets bound controls reflect selection changes made in code as well as
            // those made in the view.
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
        /// <summary>
        /// 是否已排版中
        /// </summary>
        public bool IsDoing
        {
            get { return isDoing; }
            // IsDoing and IsSelected are the two public members of this class that Json.NET skips,
            // since neither carries [JsonProperty].
            set { isDoing = value; RaisePropertyChanged("IsDoing"); }
        }
    }
    /// <summary>
    /// 添加考勤组
    /// </summary>
    public class AddAttendGroupModel
    {
        /// <summary>
        /// 考勤组Id(修改时传，添加时传null)
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 考勤组名称
        /// </summary>
        public string AttendGroupName { get; set; }
        /// <summary>
        /// 周期规则
        /// </summary>
        public E_LoopRule LoopRule { get; set; }
        /// <summary>
        /// 节假日是否工作
        /// </summary>
        public bool IsWorkInHoliday { get; set; }
        /// <summary>
        /// 工作时段循环
        /// </summary>
        public List<DicModel> WorkTimeLoop { get; set; }
        /// <summary>
        /// 考勤组负责人
        /// </summary>
        public List<DicModel> GroupLeader { get; set; }
        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }
    }
    /// <summary>
    /// 手动打卡记录实体
    /// </summary>
    public class ManualRecordModel
    {
        /// <summary>
        /// Display record made only of auto-properties, so it raises no change events; the class is
        /// not OptIn, so Json.NET fills every public property by matching names.
        /// </summary>
        public string RecordId { get; set; }
        public string TeacherName { get; set; }
        public string ClassName { get; set; }
        public string AttendGroupName { get; set; }
        public string WorkTimeName { get; set; }
        /// <summary>
        /// WorkDate and AddDate are parsed into DateTime by Json.NET, whereas SignTime and SignType
        /// below stay as the text received.
        /// </summary>
        public DateTime WorkDate { get; set; }
        public string SignTime { get; set; }
        public DateTime AddDate { get; set; }
        public string AdderName { get; set; }
        public string SignType { get; set; }
        public string Note { get; set; }
    }
    /// <summary>
    /// 请假记录实体
    /// </summary>
    public class LeaveRecordModel
    {
        /// <summary>
        /// Same kind of display record as ManualRecordModel: no change notification, and every
        /// public property takes part in serialization.
        /// </summary>
        public string RecordId { get; set; }
        public string TeacherName { get; set; }
        public string ClassName { get; set; }
        public string AttendGroupName { get; set; }
        public string LeaveType { get; set; }
        /// <summary>
        /// A double, so a fractional duration such as 1.5 survives deserialization without
        /// rounding.
        /// </summary>
        public double LeaveDuration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Note { get; set; }
        public string AdderName { get; set; }
        public DateTime AddDate { get; set; }
        /// <summary>
        /// A string here, unlike the int IsPublic on LeaveTypeModel, so comparing the two needs a
        /// conversion first.
        /// </summary>
        public string IsPublic { get; set; }
    }
    /// <summary>
    /// 出差记录实体
    /// </summary>
    public class AttendRecordModel
    {
        /// <summary>
        /// Plain record with one Duration and a start and end date; it carries no notification.
        /// </summary>
        public string RecordId { get; set; }
        public string TeacherName { get; set; }
        public string ClassName { get; set; }
        public string AttendGroupName { get; set; }
        /// <summary>
        /// Stored as delivered; nothing here derives it from StartDate and EndDate, so the three
        /// values are not checked against each other.
        /// </summary>
        public double Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Note { get; set; }
        public string AdderName { get; set; }
        public DateTime AddDate { get; set; }
    }
    /// <summary>
    /// 教职工考勤列表实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TeacherAttendModel : ObservableObject
    {
        /// <summary>
        /// 教师Id
        /// </summary>
        [JsonProperty]
        public string TeacherId { get; set; }
        /// <summary>
        /// 教师姓名
        /// </summary>
        [JsonProperty]
        public string TeacherName { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty]
        public string ClassName { get; set; }
        /// <summary>
        /// AttendGroupName is the one serialized property here that notifies, so a view bound to it
        /// updates when it is reassigned after load.
        /// </summary>
        private string attendGroupName;
        /// <summary>
        /// 考勤组名称
        /// </summary>
        [JsonProperty]
        public string AttendGroupName
        {
            get { return attendGroupName; }
            // The other [JsonProperty] members, including EveryDayAttend, are auto-properties, so
            // replacing them after load does not refresh a bound view.
            set { attendGroupName = value; RaisePropertyChanged("AttendGroupName"); }
        }
        /// <summary>
        /// 每天考勤信息
        /// </summary>
        [JsonProperty]
        public EveryDayAttendModel EveryDayAttend { get; set; }
        /// <summary>
        /// Backing field for view-only selection; without [JsonProperty] the property is excluded
        /// by OptIn serialization and starts false.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
    }
    /// <summary>
    /// 教职工每年考勤详情实体
    /// </summary>
    public class TeacherAttendDetailModel
    {
        /// <summary>
        /// 教师姓名
        /// </summary>
        public string TeacherName { get; set; }
        /// <summary>
        /// 考勤组名称
        /// </summary>
        public string AttendGroupName { get; set; }
        /// <summary>
        /// 日期范围
        /// </summary>
        public string DateRange { get; set; }
        /// <summary>
        /// 考勤详情列表
        /// </summary>
        public List<EveryDayAttendModel> EveryDayAttendList { get; set; }
    }
    /// <summary>
    /// 每天考勤列表
    /// </summary>
    public class EveryDayAttendModel
    {
        /// <summary>
        /// 排班主键Id
        /// </summary>
        public string ArrangeWorkTimeId { get; set; }
        /// <summary>
        /// 工作时段ID
        /// </summary>
        public string WorkTimeId { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime WorkDate { get; set; }
        /// <summary>
        /// 班次
        /// </summary>
        public string WorkTimeName { get; set; }
        /// <summary>
        /// 考勤状态
        /// </summary>
        public E_Attend_Status AttendStatus { get; set; }
        /// <summary>
        /// 请假类型
        /// </summary>
        public string LeaveType { get; set; }
        /// <summary>
        /// 请假开始时间
        /// </summary>
        public string LeaveStartDate { get; set; }
        /// <summary>
        /// 请假结束时间
        /// </summary>
        public string LeaveEndDate { get; set; }
        /// <summary>
        /// 请假时长
        /// </summary>
        public double LeaveDuration { get; set; }
        /// <summary>
        /// 加班开始时间
        /// </summary>
        public string OvertimeStartDate { get; set; }
        /// <summary>
        /// 加班结束时间
        /// </summary>
        public string OvertimeEndDate { get; set; }
        /// <summary>
        /// 加班时长
        /// </summary>
        public double OvertimeDuration { get; set; }
        /// <summary>
        /// 出差开始时间
        /// </summary>
        public string TravelStartDate { get; set; }
        /// <summary>
        /// 出差结束时间
        /// </summary>
        public string TravelEndDate { get; set; }
        /// <summary>
        /// 出差时长
        /// </summary>
        public double TravelDuration { get; set; }
        /// <summary>
        /// 第一次上班时间
        /// </summary>
        public string FirstStartTime { get; set; }
        /// <summary>
        /// 第一次下班时间
        /// </summary>
        public string FirstEndTime { get; set; }
        /// <summary>
        /// 第二次上班时间
        /// </summary>
        public string SecondStartTime { get; set; }
        /// <summary>
        /// 第二次下班时间
        /// </summary>
        public string SecondEndTime { get; set; }
        /// <summary>
        /// 第三次上班时间
        /// </summary>
        public string ThirdStartTime { get; set; }
        /// <summary>
        /// 第三次下班时间
        /// </summary>
        public string ThirdEndTime { get; set; }
        /// <summary>
        /// 第一次上下班打卡信息
        /// </summary>
        public SignModel FirstSign { get; set; }
        /// <summary>
        /// 第二次上下班打卡信息
        /// </summary>
        public SignModel SecondSign { get; set; }
        /// <summary>
        /// 第三次上下班打卡信息
        /// </summary>
        public SignModel ThirdSign { get; set; }
        /// <summary>
        /// 打卡次数
        /// </summary>
        public int SignTimeCount { get; set; }
        /// <summary>
        /// 考勤次数
        /// </summary>
        public string SignTimes { get; set; }
    }
    /// <summary>
    /// 上下班签到状态
    /// </summary>
    public class SignModel : ObservableObject
    {
        /// <summary>
        /// SignModel is not OptIn, so Json.NET writes every public property and matches incoming
        /// ones by name; all four setters notify, so a view updates when a time or status is
        /// rewritten.
        /// </summary>
        private string signInTime;
        /// <summary>
        /// 上班时间
        /// </summary>
        public string SignInTime
        {
            get { return signInTime; }
            // Times are kept as strings, so no parsing or time-zone conversion happens here, and a
            // value absent from JSON stays null.
            set { signInTime = value; RaisePropertyChanged("SignInTime"); }
        }
        /// <summary>
        /// An enum field starts at the enum's zero value until JSON or code sets it.
        /// </summary>
        private E_SignIn_Status signInStatus;
        /// <summary>
        /// 上班状态
        /// </summary>
        public E_SignIn_Status SignInStatus
        {
            get { return signInStatus; }
            set { signInStatus = value; RaisePropertyChanged("SignInStatus"); }
        }
        private string signOutTime;
        /// <summary>
        /// 下班时间
        /// </summary>
        public string SignOutTime
        {
            get { return signOutTime; }
            set { signOutTime = value; RaisePropertyChanged("SignOutTime"); }
        }
        /// <summary>
        /// Kept apart from SignInStatus, so the in and out statuses of one pair are set
        /// independently and one can change without the other.
        /// </summary>
        private E_SignOut_Status signOutStatus;
        /// <summary>
        /// 下班状态
        /// </summary>
        public E_SignOut_Status SignOutStatus
        {
            get { return signOutStatus; }
            set { signOutStatus = value; RaisePropertyChanged("SignOutStatus"); }
        }
    }
    /// <summary>
    /// 加入考勤组实体
    /// </summary>
    public class JoinAttendGroupModel
    {
        /// <summary>
        /// 教师Id集合
        /// </summary>
        public List<string> TeacherIds { get; set; }
        /// <summary>
        /// 目标考勤组Id
        /// </summary>
        public string AttendGroupId { get; set; }
        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }
    }
    /// <summary>
    /// 考勤统计筛选实体
    /// </summary>
    public class FilterOptionModel
    {
        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }
        /// <summary>
        /// 教师Id集合
        /// </summary>
        public List<string> TeacherIds { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }
    }
    /// <summary>
    /// 请假类型
    /// </summary>
    public class LeaveTypeModel : ObservableObject
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 请假类型名称
        /// </summary>
        public string LeaveTypeName { get; set; }
        /// <summary>
        /// 是否纳入全勤 -- 1不纳入 2纳入
        /// </summary>
        public int IsPublic { get; set; }
        /// <summary>
        /// Initialized to 1, so a type created in code starts enabled, and deserialization keeps 1
        /// when the JSON omits IsActived because Json.NET leaves members absent from the input
        /// untouched.
        /// </summary>
        private int isActived = 1;
        /// <summary>
        /// 是否启用 --1启用 2停用
        /// </summary>
        public int IsActived
        {
            get { return isActived; }
            // Notifies so a control bound to IsActived refreshes; this class is not OptIn, so
            // IsActived and every other public property are serialized.
            set { isActived = value; RaisePropertyChanged("IsActived"); }
        }
        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        public DicModel Adder { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddDate { get; set; }

    }
    /// <summary>
    /// 教职工卡号列表实体
    /// </summary>
    public class TeacherCardModel
    {
        /// <summary>
        /// 学号
        /// </summary>
        public string GrowingNo { get; set; }
        /// <summary>
        /// 教职工ID
        /// </summary>
        public string TeacherId { get; set; }
        /// <summary>
        /// 教职工姓名
        /// </summary>
        public string TeacherName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPhoto { get; set; }
        /// <summary>
        /// 角色信息
        /// </summary>
        public string RoleName { get; set; }
        /// <summary>
        /// 班级
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 卡主键（绑定过才返回该值）
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// 卡号（绑定才返回该值）
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 添加日期
        /// </summary>
        public DateTime? AddDate { get; set; }
        /// <summary>
        /// 卡状态
        /// </summary>
        public E_Card_Status CardStatus { get; set; }
    }
    /// <summary>
    /// 教职工考勤统计实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AttendStatisticsModel : ObservableObject
    {
        /// <summary>
        /// 教职工Id
        /// </summary>
        [JsonProperty]
        public string TeacherId { get; set; }
        /// <summary>
        /// 教职工姓名
        /// </summary>
        [JsonProperty]
        public string TeacherName { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty]
        public string ClassName { get; set; }
        /// <summary>
        /// 考勤组名称
        /// </summary>
        [JsonProperty]
        public string AttendGroupName { get; set; }
        /// <summary>
        /// 考勤总时长
        /// </summary>
        [JsonProperty]
        public double AttendTotalDayNum { get; set; }
        /// <summary>
        /// 实际总时长
        /// </summary>
        [JsonProperty]
        public double AttendDayNum { get; set; }
        /// <summary>
        /// 迟到次数
        /// </summary>
        [JsonProperty]
        public double LaterNum { get; set; }
        /// <summary>
        /// 早退次数
        /// </summary>
        [JsonProperty]
        public double EarlyNum { get; set; }
        /// <summary>
        /// 事假次数
        /// </summary>
        [JsonProperty]
        public double PrivateLeaveNum { get; set; }
        /// <summary>
        /// 公假次数
        /// </summary>
        [JsonProperty]
        public double PublicLeaveNum { get; set; }
        /// <summary>
        /// 出差时长
        /// </summary>
        [JsonProperty]
        public double TravelNum { get; set; }
        /// <summary>
        /// 加班时长
        /// </summary>
        [JsonProperty]
        public double OvertimeNum { get; set; }
        /// <summary>
        /// 出勤率
        /// </summary>
        [JsonProperty]
        public double AttendRate { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// IsSelected has no [JsonProperty], so under OptIn it is neither written nor read; the
        /// statistic values above are auto-properties and raise nothing if changed after load.
        /// </summary>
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
    /// No JsonObject attribute here, so Json.NET serializes IsSelected along with the data
    /// properties, unlike the OptIn classes; only IsSelected notifies.
    /// </summary>
    public class TeacherModel : ObservableObject
    {
        /// <summary>
        /// 教职工ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 教职工姓名
        /// </summary>
        public string TeacherName { get; set; }
        /// <summary>
        /// 班级
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 考勤组名称
        /// </summary>
        public string AttendGroupName { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string TelPhoneNumber { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// Defaults to false; since the class is not OptIn, an IsSelected value present in JSON
        /// would be applied on deserialization.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
    }
    /// <summary>
    /// 工作时段列表实体
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WorkTimeModel : ObservableObject
    {
        /// <summary>
        /// Id, SchoolId, AddDate and Adder are serialized auto-properties without notification; the
        /// remaining serialized members use backing fields so edits in a bound form refresh at
        /// once.
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }
        [JsonProperty]
        public string SchoolId { get; set; }
        private string workTimeName;
        [JsonProperty]
        public string WorkTimeName
        {
            get { return workTimeName; }
            set { workTimeName = value; RaisePropertyChanged("WorkTimeName"); }
        }
        /// <summary>
        /// Start and end times are plain strings, so this model does not check their format or that
        /// an end follows its start.
        /// </summary>
        private string firstStartWorkTime;
        [JsonProperty]
        public string FirstStartWorkTime
        {
            get { return firstStartWorkTime; }
            set { firstStartWorkTime = value; RaisePropertyChanged("FirstStartWorkTime"); }
        }
        private string firstEndWorkTime;
        [JsonProperty]
        public string FirstEndWorkTime
        {
            get { return firstEndWorkTime; }
            set { firstEndWorkTime = value; RaisePropertyChanged("FirstEndWorkTime"); }
        }
        /// <summary>
        /// Nullable, so a missing or null date deserializes as null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty]
        public DateTime? AddDate { get; set; }
        private string secondStartWorkTime;
        [JsonProperty]
        public string SecondStartWorkTime
        {
            get { return secondStartWorkTime; }
            set { secondStartWorkTime = value; RaisePropertyChanged("SecondStartWorkTime"); }
        }
        private string secondEndWorkTime;
        [JsonProperty]
        public string SecondEndWorkTime
        {
            get { return secondEndWorkTime; }
            set { secondEndWorkTime = value; RaisePropertyChanged("SecondEndWorkTime"); }
        }
        private string thirdStartWorkTime;
        [JsonProperty]
        public string ThirdStartWorkTime
        {
            get { return thirdStartWorkTime; }
            set { thirdStartWorkTime = value; RaisePropertyChanged("ThirdStartWorkTime"); }
        }
        private string thirdEndWorkTime;
        [JsonProperty]
        public string ThirdEndWorkTime
        {
            get { return thirdEndWorkTime; }
            set { thirdEndWorkTime = value; RaisePropertyChanged("ThirdEndWorkTime"); }
        }
        /// <summary>
        /// Starts at 2; this initializer, like those on the range fields below, survives
        /// deserialization when the JSON omits the key, because Json.NET only sets members present
        /// in the input.
        /// </summary>
        private int signCount = 2;
        [JsonProperty]
        public int SignCount
        {
            get { return signCount; }
            set { signCount = value; RaisePropertyChanged("SignCount"); }
        }
        /// <summary>
        /// Each of the three pairs has its own TimeRange and ValidRange fields defaulting to 5 and
        /// 30, so changing one pair leaves the others at their defaults.
        /// </summary>
        private int firstTimeRange = 5;
        [JsonProperty]
        public int FirstTimeRange
        {
            get { return firstTimeRange; }
            set { firstTimeRange = value; RaisePropertyChanged("FirstTimeRange"); }
        }
        private int firstValidRange = 30;
        [JsonProperty]
        public int FirstValidRange
        {
            get { return firstValidRange; }
            set { firstValidRange = value; RaisePropertyChanged("FirstValidRange"); }
        }
        [JsonProperty]
        public DicModel Adder { get; set; }
        /// <summary>
        /// No initializer, so it is 0 until JSON or code sets it.
        /// </summary>
        private int isValid;
        [JsonProperty]
        public int IsValid
        {
            get { return isValid; }
            set { isValid = value; RaisePropertyChanged("IsValid"); }
        }
        /// <summary>
        /// The only public member of this class without [JsonProperty], so selection stays local to
        /// the view and is never serialized or set from JSON.
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
        /// <summary>
        /// Second pair mirrors the first pair's defaults of 5 and 30; nothing in this class decides
        /// whether a pair is used.
        /// </summary>
        private int secondTimeRange = 5;
        [JsonProperty]
        public int SecondTimeRange
        {
            get { return secondTimeRange; }
            set { secondTimeRange = value; RaisePropertyChanged("SecondTimeRange"); }
        }
        private int secondValidRange = 30;
        [JsonProperty]
        public int SecondValidRange
        {
            get { return secondValidRange; }
            set { secondValidRange = value; RaisePropertyChanged("SecondValidRange"); }
        }
        /// <summary>
        /// Third-pair defaults apply even when fewer pairs are in use: a model built with SignCount
        /// 2 still serializes ThirdTimeRange as 5 and ThirdValidRange as 30.
        /// </summary>
        private int thirdTimeRange = 5;
        [JsonProperty]
        public int ThirdTimeRange
        {
            get { return thirdTimeRange; }
            set { thirdTimeRange = value; RaisePropertyChanged("ThirdTimeRange"); }
        }
        private int thirdValidRange = 30;
        [JsonProperty]
        public int ThirdValidRange
        {
            get { return thirdValidRange; }
            set { thirdValidRange = value; RaisePropertyChanged("ThirdValidRange"); }
        }
    }
}
