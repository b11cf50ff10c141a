using System;

namespace Quabetor.HttpRequest.Models.SchoolYear
{
    /// <summary>
    /// 学期模型
    /// </summary>
    public class SemesterModel
    {
        /// <summary>
        /// 学期ID
        /// </summary>
        public string SemesterId
        {
            get;
            set;
        }



        /// <summary>
        /// 学期名
        /// </summary>
        public string SemesterName
        {
            get;
            set;
        }



        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate
        {
            get;
            set;
        }



        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate
        {
            get;
            set;
        }



        /// <summary>
        /// 所属学年ID
        /// </summary>
        public string YearId
        {
            get;
            set;
        }



        /// <summary>
        /// 当前学期
        /// </summary>
        public bool IsCurrent
        {
            get;
            set;
        }
    }
}
