/*
 * Describes the teacher attendance requests under /api/TeacherAttend. They cover sign-in, work
 * times and their scheduling, leave types, attendance groups and their members, daily and summary
 * attendance, and manual, leave, overtime and travel records. Every class does its setup in its
 * constructor, assigning Route and, for reads, adding filters as named string parameters. Each
 * record family has a Count request and a List request with the same six filters, the List adding
 * startNum and endNum, plus a Del request with no parameters. Dates here use the fixed yyyy-MM-dd
 * format, so no time of day is sent.
 */
using System;
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// Sign-in takes no arguments; only the route is set.
    /// </summary>
    public class SignTeacherHandler : HttpRequestHandler
    {
        public SignTeacherHandler()
        {
            Route = "/api/TeacherAttend/SignTeacher";
        }
    }

    /// <summary>
    /// Three routes deal with arranged work time: DelArrangeWorkTime, AutoArrangeWorkTime and
    /// ArrangeWorkTime. All three set only their route and add no parameters.
    /// </summary>
    public class DelArrangeWorkTimeHandler : HttpRequestHandler
    {
        public DelArrangeWorkTimeHandler()
        {
            Route = "/api/TeacherAttend/DelArrangeWorkTime";
        }
    }

    public class AutoArrangeWorkTimeHandler : HttpRequestHandler
    {
        public AutoArrangeWorkTimeHandler()
        {
            Route = "/api/TeacherAttend/AutoArrangeWorkTime";
        }
    }

    public class UpdateTeacherAttendHandler : HttpRequestHandler
    {
        public UpdateTeacherAttendHandler()
        {
            Route = "/api/TeacherAttend/UpdateTeacherAttend";
        }
    }

    public class ArrangeWorkTimeHandler : HttpRequestHandler
    {
        public ArrangeWorkTimeHandler()
        {
            Route = "/api/TeacherAttend/ArrangeWorkTime";
        }
    }

    /// <summary>
    /// Work times are listed by school alone. The add, update, delete and status update requests
    /// that follow set only their routes.
    /// </summary>
    public class GetWorkTimeListHandler : HttpRequestHandler
    {
        public GetWorkTimeListHandler(string schoolId)
        {
            Route = "/api/TeacherAttend/GetWorkTimeList";
            AddParameter("schoolId", schoolId);
        }
    }

    public class AddWorkTimeHandler : HttpRequestHandler
    {
        public AddWorkTimeHandler()
        {
            Route = "/api/TeacherAttend/AddWorkTime";
        }
    }

    public class UpdateWorkTimeHandler : HttpRequestHandler
    {
        public UpdateWorkTimeHandler()
        {
            Route = "/api/TeacherAttend/UpdateWorkTime";
        }
    }

    public class DelWorkTimeHandler : HttpRequestHandler
    {
        public DelWorkTimeHandler()
        {
            Route = "/api/TeacherAttend/DelWorkTime";
        }
    }

    public class UpdateWorkTimeStatusHandler : HttpRequestHandler
    {
        public UpdateWorkTimeStatusHandler()
        {
            Route = "/api/TeacherAttend/UpdateWorkTimeStatus";
        }
    }

    /// <summary>
    /// Leave types follow the same shape as work times: a list keyed by schoolId, plus add, status
    /// update and delete requests with no parameters.
    /// </summary>
    public class GetLeaveTypeListHandler : HttpRequestHandler
    {
        public GetLeaveTypeListHandler(string schoolId)
        {
            Route = "/api/TeacherAttend/GetLeaveTypeList";
            AddParameter("schoolId", schoolId);
        }
    }

    public class AddLeaveTypeHandler : HttpRequestHandler
    {
        public AddLeaveTypeHandler()
        {
            Route = "/api/TeacherAttend/AddLeaveType";
        }
    }

    public class UpdateLeaveTypeStatusHandler : HttpRequestHandler
    {
        public UpdateLeaveTypeStatusHandler()
        {
            Route = "/api/TeacherAttend/UpdateLeaveTypeStatus";
        }
    }

    public class DelLeaveTypeHandler : HttpRequestHandler
    {
        public DelLeaveTypeHandler()
        {
            Route = "/api/TeacherAttend/DelLeaveType";
        }
    }

    /// <summary>
    /// Attendance groups are listed per school. A single group is fetched for editing by its id,
    /// and its members by attendGroupId.
    /// </summary>
    public class GetAttendGroupListHandler : HttpRequestHandler
    {
        public GetAttendGroupListHandler(string schoolId)
        {
            Route = "/api/TeacherAttend/GetAttendGroupList";
            AddParameter("schoolId", schoolId);
        }
    }

    public class AddAttendGroupHandler : HttpRequestHandler
    {
        public AddAttendGroupHandler()
        {
            Route = "/api/TeacherAttend/AddAttendGroup";
        }
    }

    public class GetAttendGroupForUpdateHandler : HttpRequestHandler
    {
        /// <summary>
        /// The group key goes out under the plain name id, not attendGroupId as in
        /// GetAttendGroupMemberListHandler.
        /// </summary>
        public GetAttendGroupForUpdateHandler(string id)
        {
            Route = "/api/TeacherAttend/GetAttendGroupForUpdate";
            AddParameter("id", id);
        }
    }

    public class UpdateAttendGroupHandler : HttpRequestHandler
    {
        public UpdateAttendGroupHandler()
        {
            Route = "/api/TeacherAttend/UpdateAttendGroup";
        }
    }

    public class DelAttendGroupHandler : HttpRequestHandler
    {
        public DelAttendGroupHandler()
        {
            Route = "/api/TeacherAttend/DelAttendGroup";
        }
    }

    public class GetAttendGroupMemberListHandler : HttpRequestHandler
    {
        public GetAttendGroupMemberListHandler(string attendGroupId)
        {
            Route = "/api/TeacherAttend/GetAttendGroupMemberList";
            AddParameter("attendGroupId", attendGroupId);
        }
    }

    /// <summary>
    /// Filters teachers by school, department, class and search text. All four are added without
    /// any condition, so each one is sent with whatever value the caller passed.
    /// </summary>
    public class GetFilterTeacherListHandler : HttpRequestHandler
    {
        public GetFilterTeacherListHandler(string schoolId, string departmentId, string classId, string searchKey)
        {
            Route = "/api/TeacherAttend/GetFilterTeacherList";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("searchKey", searchKey);
        }
    }

    public class GetArrangeWorkTimeListHandler : HttpRequestHandler
    {
        /// <summary>
        /// Takes the common six filters plus a date range. Both dates are reduced to their calendar
        /// day before sending.
        /// </summary>
        public GetArrangeWorkTimeListHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey, DateTime startDate, DateTime endDate)
        {
            Route = "/api/TeacherAttend/GetArrangeWorkTimeList";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
            // The format has no time fields, so two values on the same calendar day, such as 14:30
            // and midnight, give identical text.
            AddParameter("startDate", startDate.ToString("yyyy-MM-dd"));
            AddParameter("endDate", endDate.ToString("yyyy-MM-dd"));
        }
    }

    public class GetAttendListByDayHandler : HttpRequestHandler
    {
        /// <summary>
        /// Queries one day's attendance. Besides the six common filters it takes workTimeId and
        /// status, and a single date instead of a range.
        /// </summary>
        public GetAttendListByDayHandler(string schoolId, string departmentId, string classId, string attendGroupId, string workTimeId, string status, string teacherId, string searchKey, DateTime date)
        {
            Route = "/api/TeacherAttend/GetAttendListByDay";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("workTimeId", workTimeId);
            // teacherId is added here before status, the reverse of their order in the
            // constructor's argument list.
            AddParameter("teacherId", teacherId);
            AddParameter("status", status);
            AddParameter("searchKey", searchKey);
            // Only the date part is sent, as year, month and day joined by hyphens.
            AddParameter("date", date.ToString("yyyy-MM-dd"));
        }
    }

    /// <summary>
    /// Sets only the route. Removing a teacher from a group uses the separate
    /// DelTeacherFromAttendGroup route declared at the end.
    /// </summary>
    public class UpdateTeacherAttendGroupHandler : HttpRequestHandler
    {
        public UpdateTeacherAttendGroupHandler()
        {
            Route = "/api/TeacherAttend/UpdateTeacherAttendGroup";
        }
    }

    public class GetAttendStatisticsHandler : HttpRequestHandler
    {
        /// <summary>
        /// Takes the same eight arguments and sends the same parameter names in the same order as
        /// GetArrangeWorkTimeListHandler, differing only in route.
        /// </summary>
        public GetAttendStatisticsHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey, DateTime startDate, DateTime endDate)
        {
            Route = "/api/TeacherAttend/GetAttendStatistics";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
            AddParameter("startDate", startDate.ToString("yyyy-MM-dd"));
            AddParameter("endDate", endDate.ToString("yyyy-MM-dd"));
        }
    }

    public class GetTeacherAttendDetailHandler : HttpRequestHandler
    {
        /// <summary>
        /// Per-teacher detail needs schoolId and teacherId with a date range, but none of the
        /// department, class, group or search filters.
        /// </summary>
        public GetTeacherAttendDetailHandler(string schoolId, string teacherId, DateTime startDate, DateTime endDate)
        {
            Route = "/api/TeacherAttend/GetTeacherAttendDetail";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
            AddParameter("startDate", startDate.ToString("yyyy-MM-dd"));
            AddParameter("endDate", endDate.ToString("yyyy-MM-dd"));
        }
    }

    public class SelectedTeacherAttendDetailHandler : HttpRequestHandler
    {
        /// <summary>
        /// Despite the Selected prefix, the constructor takes no teacher or dates and sets only a
        /// route.
        /// </summary>
        public SelectedTeacherAttendDetailHandler()
        {
            Route = "/api/TeacherAttend/SelectedTeacherAttendDetail";
        }
    }

    public class GetManualRecordCountHandler : HttpRequestHandler
    {
        /// <summary>
        /// Count request for manual records. It takes exactly the six filters of
        /// GetManualRecordListHandler without paging, so both can be built from the same filter
        /// values.
        /// </summary>
        public GetManualRecordCountHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey)
        {
            Route = "/api/TeacherAttend/GetManualRecordCount";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
        }
    }

    public class GetManualRecordListHandler : HttpRequestHandler
    {
        public GetManualRecordListHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey, int startNum, int endNum)
        {
            Route = "/api/TeacherAttend/GetManualRecordList";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
            // startNum and endNum are the only values converted here, through int.ToString, so 20
            // and 39 become "20" and "39".
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }

    public class DelManualRecordHandler : HttpRequestHandler
    {
        public DelManualRecordHandler()
        {
            Route = "/api/TeacherAttend/DelManualRecord";
        }
    }

    /// <summary>
    /// Leave records repeat the manual record pattern: a count, a paged list and a parameterless
    /// delete, each under its own route.
    /// </summary>
    public class GetLeaveRecordCountHandler : HttpRequestHandler
    {
        public GetLeaveRecordCountHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey)
        {
            Route = "/api/TeacherAttend/GetLeaveRecordCount";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
        }
    }

    public class GetLeaveRecordListHandler : HttpRequestHandler
    {
        /// <summary>
        /// The paging bounds follow the six filters, in the same order as the other record list
        /// requests here.
        /// </summary>
        public GetLeaveRecordListHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey, int startNum, int endNum)
        {
            Route = "/api/TeacherAttend/GetLeaveRecordList";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }

    public class DelLeaveRecordHandler : HttpRequestHandler
    {
        public DelLeaveRecordHandler()
        {
            Route = "/api/TeacherAttend/DelLeaveRecord";
        }
    }

    /// <summary>
    /// Overtime records use the same filters and paging as the manual and leave record requests.
    /// </summary>
    public class GetOverTimeRecordCountHandler : HttpRequestHandler
    {
        public GetOverTimeRecordCountHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey)
        {
            Route = "/api/TeacherAttend/GetOverTimeRecordCount";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
        }
    }

    public class GetOverTimeRecordListHandler : HttpRequestHandler
    {
        public GetOverTimeRecordListHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey, int startNum, int endNum)
        {
            Route = "/api/TeacherAttend/GetOverTimeRecordList";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }

    public class DelOverTimeRecordHandler : HttpRequestHandler
    {
        public DelOverTimeRecordHandler()
        {
            Route = "/api/TeacherAttend/DelOverTimeRecord";
        }
    }

    /// <summary>
    /// Travel records complete the four record families with the same count, list and delete trio.
    /// </summary>
    public class GetTravelRecordCountHandler : HttpRequestHandler
    {
        public GetTravelRecordCountHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey)
        {
            Route = "/api/TeacherAttend/GetTravelRecordCount";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
        }
    }

    public class GetTravelRecordListHandler : HttpRequestHandler
    {
        public GetTravelRecordListHandler(string schoolId, string departmentId, string classId, string attendGroupId, string teacherId, string searchKey, int startNum, int endNum)
        {
            Route = "/api/TeacherAttend/GetTravelRecordList";
            AddParameter("schoolId", schoolId);
            AddParameter("departmentId", departmentId);
            AddParameter("classId", classId);
            AddParameter("attendGroupId", attendGroupId);
            AddParameter("teacherId", teacherId);
            AddParameter("searchKey", searchKey);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }

    public class DelTravelRecordHandler : HttpRequestHandler
    {
        public DelTravelRecordHandler()
        {
            Route = "/api/TeacherAttend/DelTravelRecord";
        }
    }

    /// <summary>
    /// Teacher selection list, which sends teacherId alongside schoolId.
    /// </summary>
    public class GetTeacherListForSelectHandler : HttpRequestHandler
    {
        public GetTeacherListForSelectHandler(string schoolId, string teacherId)
        {
            Route = "/api/TeacherAttend/GetTeacherListForSelect";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
        }
    }

    /// <summary>
    /// The three add-record requests set only their routes. The overtime add route spells Overtime
    /// with a lower-case t, while the count, list and delete routes use OverTime.
    /// </summary>
    public class AddLeaveRecordHandler : HttpRequestHandler
    {
        public AddLeaveRecordHandler()
        {
            Route = "/api/TeacherAttend/AddLeaveRecord";
        }
    }

    public class AddOvertimeRecordHandler : HttpRequestHandler
    {
        public AddOvertimeRecordHandler()
        {
            Route = "/api/TeacherAttend/AddOvertimeRecord";
        }
    }

    public class AddTravelRecordHandler : HttpRequestHandler
    {
        public AddTravelRecordHandler()
        {
            Route = "/api/TeacherAttend/AddTravelRecord";
        }
    }

    /// <summary>
    /// Sets only the route, and is separate from the DelAttendGroup route.
    /// </summary>
    public class DelTeacherFromAttendGroupHandler : HttpRequestHandler
    {
        public DelTeacherFromAttendGroupHandler()
        {
            Route = "/api/TeacherAttend/DelTeacherFromAttendGroup";
        }
    }
}
