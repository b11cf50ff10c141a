/*
 * Request and list data for teacher attendance: leave records, attendance records, sign-in and
 * sign-out times, and the list of teachers for shift arrangement. The add models each carry an
 * AdderId for the acting account, and the record models take a list of teacher ids, so one request
 * covers several teachers. Only ArrangeTeacherlistModel notifies a bound view, and only for
 * IsSelected.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    #region 添加请假记录
    /// <summary>
    /// LeaveType is sent as text naming the kind of leave, and LeaveDuration is a double, so
    /// fractional durations can be sent.
    /// </summary>
    public class AddLeaveRecordModel
    {
        /// <summary>
        /// 操作人ID
        /// </summary>
        public string AdderId { get; set; }
        /// <summary>
        /// 考勤老师
        /// </summary>
        public List<string> TeacherIds { get; set; }
        /// <summary>
        /// SickLeave= 病假,//
        /// AffairLeave = 事假,
        /// MaternityLeave = 产假,
        /// MarraigeLeave = 婚假,
        /// BereavementLeave = 丧假,
        /// FuneralLeave = 丧假,
        /// HolidayLeave = 假日,
        /// OffDuty = 值班,
        /// LateSignIn = 迟到,
        /// EarlyReturn = 早退,
        /// HalfSignIn = 上下午请假,
        /// Other = 其他
        /// </summary>
        public string LeaveType { get; set; }
        /// <summary>
        /// 请假时长
        /// </summary>
        public double LeaveDuration { get; set; }
        /// <summary>
        /// 请假开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 请假结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// 是否公开给老师 1公开 0 否
        /// </summary>
        public int IsPublic { get; set; }
    }
    #endregion

    #region 添加出勤记录
    /// <summary>
    /// The attendance counterpart of AddLeaveRecordModel: the same adder, teacher list, date range
    /// and note, but no leave type or public flag.
    /// </summary>
    public class AddAttendRecordModel
    {
        public string AdderId { get; set; }
        public List<string> TeacherIds { get; set; }
        public double Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Note { get; set; }
    }
    #endregion

    #region 添加老师签到时间
    /// <summary>
    /// SignTime is text. SignType (1 or 2) and TimeSlot (0 or 1) together pick one of four slots:
    /// morning or afternoon, sign-in or sign-out.
    /// </summary>
    public class AddTeacherSignModel
    {
        public string SignId { get; set; }
        public string SignTime { get; set; }
        /// <summary>
        /// 1 签到 2 签退
        /// </summary>
        public int SignType { get; set; }
        /// <summary>
        /// 0 上午 1 下午
        /// </summary>
        public int TimeSlot { get; set; }
        public string TeacherId { get; set; }
        /// <summary>
        /// 操作人账号ID
        /// </summary>
        public string AdderId { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// 上班时间名称
        /// </summary>
        public string WorkTimeName { get; set; }
    }
    #endregion

    #region 安排老师列表
    /// <summary>
    /// Opt-in serialization covers every public property except IsSelected, which only records
    /// selection in the list. LoopWorkTimes reuses DicModel for its entries.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ArrangeTeacherlistModel : GalaSoft.MvvmLight.ObservableObject
    {
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string TeacherId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string GrowingNo { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string TeacherName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string AttendGroupName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string ClassName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public List<DicModel> LoopWorkTimes { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute]
        public List<ArrangeWorkTimelistModel> ArrangeWorkTimeList { get; set; }

        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
    }
    #endregion
}
