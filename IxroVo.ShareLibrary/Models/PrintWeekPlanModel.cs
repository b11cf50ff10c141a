/*
 * Flat, string-based data for printing a week plan. It has a header (title, grade-or-class label
 * and name, time and theme), the week's goals, and separate morning and afternoon activity rows.
 * Each PrintActivityTypeModel row holds one activity type's text for each weekday, plus a
 * WholeWeek text and an IsWholeWeek flag. None of these classes raise change notifications.
 */
using IxroVo.ShareLibrary.Models.TeachManage;
using System.Collections.Generic;
using System.Windows;

namespace IxroVo.ShareLibrary.Models
{
    public class PrintWeekPlanModel
    {
        public string Title { get; set; }
        public string GradeOrClass { get; set; }
        public string GradeOrClassName { get; set; }

        public string Time { get; set; }

        public string ThemeContent { get; set; }

        public List<GoalModel> GoalList { get; set; }

        public List<PrintActivityTypeModel> MorningTypeList { get; set; }

        public List<PrintActivityTypeModel> AfternoonTypeList { get; set; }
    }

    /// <summary>
    /// One printed row per activity type. Each day's text is stored separately, so a day that is
    /// never assigned stays null.
    /// </summary>
    public class PrintActivityTypeModel
    {
        private string typeName;

        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

        /// <summary>
        /// A plain flag. Nothing here keeps it in step with which of WholeWeek or the seven day
        /// strings is filled; callers decide.
        /// </summary>
        public bool IsWholeWeek { get; set; }

        private string monday;

        public string Monday
        {
            get { return monday; }
            set { monday = value; }
        }

        private string tuesday;

        public string Tuesday
        {
            get { return tuesday; }
            set { tuesday = value; }
        }

        private string wednesday;

        public string Wednesday
        {
            get { return wednesday; }
            set { wednesday = value; }
        }

        private string thursday;

        public string Thursday
        {
            get { return thursday; }
            set { thursday = value; }
        }

        private string friday;

        public string Friday
        {
            get { return friday; }
            set { friday = value; }
        }

        private string saturday;

        public string Saturday
        {
            get { return saturday; }
            set { saturday = value; }
        }

        private string sunday;

        public string Sunday
        {
            get { return sunday; }
            set { sunday = value; }
        }

        public string WholeWeek { get; set; }
    }
}
