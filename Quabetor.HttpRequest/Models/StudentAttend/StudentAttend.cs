using Newtonsoft.Json;
using System;
using System.Collections.Generic;
namespace Quabetor.HttpRequest.Models.StudentAttend
{
    /// <summary>
    /// 卡信息实体
    /// </summary>
    public class CardInfoModel
    {
        /// <summary>
        /// CardInfoModel binds every public property by name.
        /// </summary>
        public string StudentName { get; set; }
        public string CardId { get; set; }
        public string CardNo { get; set; }
        public string RelationId { get; set; }
        public string RelationName { get; set; }
        /// <summary>
        /// 卡绑定的号码
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 卡生成日期
        /// </summary>
        public DateTime AddDate { get; set; }
        /// <summary>
        /// 卡目前状态
        /// </summary>
        public E_Card_Status CurrentStatus { get; set; }
        /// <summary>
        /// 打卡次数（提示展示用）
        /// </summary>
        public int SignCount { get; set; }
    }
    /// <summary>
    /// 班级考勤详情实体
    /// </summary>
    public class ClassAttendDetailModel
    {
        /// <summary>
        /// One entry per date in the class daily list.
        /// </summary>
        public DateTime FullDate { get; set; }
        public int AttendCount { get; set; }
        public int StudentCount { get; set; }
        /// <summary>
        /// AttendRate is a double and is taken as sent by the service. It is not computed here from
        /// AttendCount and StudentCount.
        /// </summary>
        public double AttendRate { get; set; }
    }
    /// <summary>
    /// 班级考勤率统计
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassAttendStatisticsModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 班级Id
        /// </summary>
        [JsonProperty]
        public string ClassId { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty]
        public string ClassName { get; set; }
        /// <summary>
        /// 班级年级
        /// </summary>
        [JsonProperty]
        public string GradeName { get; set; }
        /// <summary>
        /// 学生总数
        /// </summary>
        [JsonProperty]
        public int StudentCount { get; set; }
        /// <summary>
        /// 应到总数
        /// </summary>
        [JsonProperty]
        public int AttendCount { get; set; }
        /// <summary>
        /// 考勤率
        /// </summary>
        [JsonProperty]
        public double AttendRate { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// IsSelected has no [JsonProperty], so selection is UI-only and is left out of JSON.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; this.RaisePropertyChanged("IsSelected"); }
        }
    }
    /// <summary>
    /// 班级考勤统计每人考勤详情实体
    /// </summary>
    public class ClassEverybodyDetailModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 副标题
        /// </summary>
        public string SubTitle { get; set; }
        /// <summary>
        /// 第三个标题
        /// </summary>
        public string ThirdTitle { get; set; }
        /// <summary>
        /// 每人状态列表
        /// </summary>
        public List<StudentAttendStatisticsModel> ClassEverybodyAttendList { get; set; }
    }
    /// <summary>
    /// 学生统计每天的详情
    /// </summary>
    public class StudentEverydayDetailModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 副标题
        /// </summary>
        public string SubTitle { get; set; }
        /// <summary>
        /// 第三个标题
        /// </summary>
        public string ThirdTitle { get; set; }
        /// <summary>
        /// 每天状态列表
        /// </summary>
        public List<StudentAttendDetailModel> StudentEverydayAttendList { get; set; }
    }
    /// <summary>
    /// 班级考勤统计每天详情实体
    /// </summary>
    public class ClassEverydayDetailModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 副标题
        /// </summary>
        public string SubTitle { get; set; }
        /// <summary>
        /// 第三个标题
        /// </summary>
        public string ThirdTitle { get; set; }
        /// <summary>
        /// 每天状态列表
        /// </summary>
        public List<ClassAttendDetailModel> ClassEverydayAttendList { get; set; }
    }
    /// <summary>
    /// 学生考勤详情
    /// </summary>
    public class StudentAttendDetailModel
    {
        /// <summary>
        /// FullDate is not nullable, so a missing value becomes DateTime.MinValue.
        /// </summary>
        public DateTime FullDate { get; set; }
        public E_Attend_Status Status { get; set; }
        /// <summary>
        /// SignTimes is a single string, kept as sent by the service and never split here.
        /// </summary>
        public string SignTimes { get; set; }
    }
}
