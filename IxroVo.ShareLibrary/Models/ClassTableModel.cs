using System;

namespace IxroVo.ShareLibrary.Models
{
    /// <summary>
    /// 班级课程表数据
    /// </summary>
    public class ClassTableModel
    {
        /// <summary>
        /// 课程ID
        /// </summary>
        public string Id { get; set; }  

        /// <summary>
        /// 课件ID
        /// </summary>
        public string CoursewareId { get; set; }

        /// <summary>
        /// 是否是老师安排的课（预留）
        /// </summary>
        public bool IsTeacherArrange { get; set; }

        /// <summary>
        /// 是否是新的课
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// 星期
        /// </summary>
        private int week;

        /// <summary>
        /// Plain property without notification, so changes after binding do not reach the view.
        /// </summary>
        public int Week
        {
            get { return week; }
            set { week = value; }
        }

        /// <summary>
        /// 具体时间（上午、下午）
        /// </summary>
        private string period;

        /// <summary>
        /// Free text, not an enumeration; compare values as strings.
        /// </summary>
        public string Period
        {
            get { return period; }
            set { period = value; }
        }


        /// <summary>
        /// 课程名称
        /// </summary>
        private string courseName;

        public string CourseName
        {
            get { return courseName; }
            set { courseName = value; }
        }


        /// <summary>
        /// 上课时间
        /// </summary>
        private DateTime courseTime;

        /// <summary>
        /// Holds a full date and time, while Week gives the weekday separately; nothing here keeps
        /// the two consistent.
        /// </summary>
        public DateTime CourseTime
        {
            get { return courseTime; }
            set { courseTime = value; }
        }

    }
}
