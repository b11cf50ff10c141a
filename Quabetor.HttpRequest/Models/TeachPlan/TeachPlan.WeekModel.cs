/*
 * Data classes for weekly teaching plans: appraisal levels per student, a week's theme change,
 * saving a week for a class, activity details and plan list entries. Only WeekActivityInfoModel
 * notifies bound views, and only for the members that have backing fields. Every other property is
 * a plain value read from or sent to the server.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.TeachPlan
{
    #region 学生评点列表
    /// <summary>
    /// One row of the student appraisal list. Each LevelModel in LevelList ties a level to a
    /// FieldId and an AppraiseItemId.
    /// </summary>
    public class StudentAppraiseModel
    {
        public string StudentId { get; set; }
        public string StudentName { get; set; }
        public string HeadPhoto { get; set; }
        public List<LevelModel> LevelList { get; set; }
    }

    public class LevelModel
    {
        public string Id { get; set; }
        public int Level { get; set; }
        public string LevelName { get; set; }
        public string FieldId { get; set; }
        public string AppraiseItemId { get; set; }
    }
    #endregion

    #region 修改课程主题
    /// <summary>
    /// Request body that links a week to a theme by their ids.
    /// </summary>
    public class UpdateWeekThemeModel
    {
        public string WeekId { get; set; }
        public string ThemeId { get; set; }
    }
    #endregion

    #region 保存为使用课程
    public class UseWeekModel
    {
        public string WeekId { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public string SchoolId { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }
        /// <summary>
        /// 教师ID
        /// </summary>
        public string TeacherId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
    #endregion

    #region 教学活动详情信息
    /// <summary>
    /// Detail record of one activity in a week. ActivityName, Intro, IsVerify, NoteScore,
    /// VerifierName and VerifyContent raise PropertyChanged, so a bound view follows edits to those
    /// six and not to the rest.
    /// </summary>
    public class WeekActivityInfoModel : GalaSoft.MvvmLight.ObservableObject
    {
        public string WeekActivityId { get; set; }
        public string CoursewareId { get; set; }
        public int HasCourseware { get; set; }
        private string activityName;
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; RaisePropertyChanged("ActivityName"); }
        }
        public string WeekId { get; set; }
        public string GradeId { get; set; }
        public string ActivityTypeId { get; set; }
        public string ActivityTypeName { get; set; }
        /// <summary>
        /// Start and end times are kept as text, while ActivityDate is a DateTime.
        /// </summary>
        public string ActivityTypeStartTime { get; set; }
        public string ActivityTypeEndTime { get; set; }
        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
        public DateTime ActivityDate { get; set; }
        public string ShowTime { get; set; }
        private string intro;
        public string Intro
        {
            get { return intro; }
            set { intro = value; RaisePropertyChanged("Intro"); }
        }
        public bool IsWholeWeek { get; set; }
        /// <summary>
        /// 1待点评 2点评中 3 已结束
        /// </summary>
        public int WeekStatus { get; set; }
        /// <summary>
        /// HasTeachNote is a bool, separate from the NoteId and NoteContent it may describe.
        /// </summary>
        public bool HasTeachNote { get; set; }
        private bool isVerify;
        public bool IsVerify
        {
            get { return isVerify; }
            set { isVerify = value; RaisePropertyChanged("IsVerify"); }
        }
        public string NoteId { get; set; }
        public string NoteContent { get; set; }
        private int noteScore;
        public int NoteScore
        {
            get { return noteScore; }
            set { noteScore = value; RaisePropertyChanged("NoteScore"); }
        }
        private string verifierName;
        public string VerifierName
        {
            get { return verifierName; }
            set { verifierName = value; RaisePropertyChanged("VerifierName"); }
        }
        private string verifyContent;
        public string VerifyContent
        {
            get { return verifyContent; }
            set { verifyContent = value; RaisePropertyChanged("VerifyContent"); }
        }
        /// <summary>
        /// 是否可点评该目标
        /// </summary>
        public bool CanVerify { get; set; }
    }
    #endregion

    #region 教学活动信息
    /// <summary>
    /// The list mixes coursewares and activities, so code reading CoursewareId must check
    /// IsCourseware first to know which kind of id it holds.
    /// </summary>
    public class WeekPlanlistModel
    {
        /// <summary>
        /// 课件ID(为课件) 或 教学活动ID(为教学活动)
        /// </summary>
        public string CoursewareId { get; set; }
        public string DisplayName { get; set; }
        public string ActivityName { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// 0 不是课件 1 是课件
        /// </summary>
        public int IsCourseware { get; set; }
    }
    #endregion
}
