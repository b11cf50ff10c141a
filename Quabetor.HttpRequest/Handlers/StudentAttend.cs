/*
 * Describes the student attendance queries under /api/StudentAttend, at class and at student
 * level. Each constructor sets Route, then adds its identifiers followed by a start and end date.
 * The dates go through DateTime.ToString() with no format. Their text therefore follows the
 * current culture and includes the time of day, unlike the fixed yyyy-MM-dd form used by the
 * teacher attendance requests.
 */
using System;
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetClassAttendStatisticsHandler : HttpRequestHandler
    {
        public GetClassAttendStatisticsHandler(string yearId, string gradeId, DateTime startDate, DateTime endDate)
        {
            Route = "/api/StudentAttend/GetClassAttendStatistics";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            // Under en-US, for example, this is month/day/year followed by a time such as 12:00:00
            // AM for midnight. Under another culture the same value is written in a different
            // order and with different separators.
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate", endDate.ToString());
        }
    }

    public class GetClassAttendDetailHandler : HttpRequestHandler
    {
        public GetClassAttendDetailHandler(string classId, DateTime startDate, DateTime endDate)
        {
            Route = "/api/StudentAttend/GetClassAttendDetail";
            AddParameter("classId", classId);
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate", endDate.ToString());
        }
    }

    public class GetClassStudentAttendStatisticsHandler : HttpRequestHandler
    {
        /// <summary>
        /// The class name contains Class, but the route's last segment is
        /// GetStudentAttendStatistics. It adds yearId and classId before the two dates.
        /// </summary>
        public GetClassStudentAttendStatisticsHandler(string yearId, string classId, DateTime startDate, DateTime endDate)
        {
            Route = "/api/StudentAttend/GetStudentAttendStatistics";
            AddParameter("yearId", yearId);
            AddParameter("classId", classId);
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate", endDate.ToString());
        }
    }

    public class GetStudentAttendDetailHandler : HttpRequestHandler
    {
        public GetStudentAttendDetailHandler(string studentId, DateTime startDate, DateTime endDate)
        {
            Route = "/api/StudentAttend/GetStudentAttendDetail";
            AddParameter("studentId", studentId);
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate", endDate.ToString());
        }
    }
}
