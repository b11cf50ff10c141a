/*
 * Plain data for printing teacher attendance. One object per attendance type holds its name, a
 * people count and a list of titled sections. Each section carries AttendStatisticsModel rows from
 * the HTTP request models.
 */
using Quabetor.HttpRequest.Models.TeacherAttend;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Models
{
    public class PrintAttendanceTypeModel
    {
        public string TypeName { get; set; }

        public List<PrintTeacherAttendanceModel> AttendanceList { get; set; }

        public string PeopleCount { get; set; }
    }

    public class PrintTeacherAttendanceModel
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public List<AttendStatisticsModel> AttendStatisticsList { get; set; }
    }
}
