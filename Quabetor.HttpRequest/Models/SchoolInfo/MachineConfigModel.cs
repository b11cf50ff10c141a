namespace Quabetor.HttpRequest.Models.SchoolInfo
{
    /// <summary>
    /// Attendance machine settings for one school. The times are strings in whatever format the
    /// server uses, and they are not parsed here.
    /// </summary>
    public class MachineConfigModel
    {
        /// <summary>
        /// 学校ID
        /// </summary>
        public string SchoolId
        {
            get;
            set;
        }



        /// <summary>
        /// 最晚入校时间
        /// </summary>
        public string InTime
        {
            get;
            set;
        }



        /// <summary>
        /// 最早离校时间
        /// </summary>
        public string OutTime
        {
            get;
            set;
        }



        /// <summary>
        /// 入校铃声id
        /// </summary>
        public int InRing
        {
            get;
            set;
        }



        /// <summary>
        /// 离校铃声id
        /// </summary>
        public int OutRing
        {
            get;
            set;
        }



        /// <summary>
        /// 自动开机时间
        /// </summary>
        public string OnTime
        {
            get;
            set;
        }



        /// <summary>
        /// 自动关机时间
        /// </summary>
        public string OffTime
        {
            get;
            set;
        }
    }
}
