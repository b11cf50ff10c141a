/*
 * Handlers for the teaching plan API, covering resource sources, grades, teaching weeks, week
 * themes and goals, activities and activity types, activity records, appraisal scores and
 * whole-week plans. Each class only fixes a route in its constructor. The query constructors also
 * add named string parameters in the order of their arguments, converting integers with ToString.
 * All the parameterless constructors add nothing beyond the route. The week info query sends its
 * dates with the default DateTime.ToString format, not the yyyy-MM-dd format the statistics
 * handlers use.
 */
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.Courseware;
using System;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 获取资源位置
    /// </summary>
    public class GetTeachPlanSourceHandler : HttpRequestHandler
    {
        /// <summary>
        /// A single school-scoped query, with schoolId as its only parameter.
        /// </summary>
        public GetTeachPlanSourceHandler(string schoolId)
        {
            Route = "/api/TeachPlan/GetSourceList";
            AddParameter("schoolId", schoolId);
        }
    }

    /// <summary>
    /// 获取教学周中的班级目录
    /// </summary>
    public class GetTeachPlanGradeHandler : HttpRequestHandler
    {
        /// <summary>
        /// Both ids are added as given, school first and then teacher, with no null check here.
        /// </summary>
        public GetTeachPlanGradeHandler(string schoolId, string teacherId)
        {
            Route = "/api/TeachPlan/GetTeachPlanGrade";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
        }
    }

    /// <summary>
    /// 获取班级指定一周内内的教学计划
    /// </summary>
    public class GetTeachWeekInfoHandler : HttpRequestHandler
    {
        /// <summary>
        /// Seven parameters select one class's plan for a source over a date range. sourceType is
        /// already a string and is forwarded without conversion.
        /// </summary>
        public GetTeachWeekInfoHandler(string schoolId, string gradeId, string classId, string sourceId, string sourceType, DateTime startDate, DateTime endDate)
        {
            Route = "/api/TeachPlan/GetTeachWeekInfo";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("sourceId", sourceId);
            AddParameter("sourceType", sourceType);
            // DateTime.ToString() with no format follows the current culture and includes the time
            // of day, so the exact text depends on the culture the client runs under.
            AddParameter("startDate", startDate.ToString());
            AddParameter("endDate", endDate.ToString());
        }
    }

    /// <summary>
    /// 添加一个教学周
    /// </summary>
    public class AddTeachWeekHandler : HttpRequestHandler
    {
        /// <summary>
        /// Sets only the route; this constructor adds no parameters.
        /// </summary>
        public AddTeachWeekHandler()
        {
            Route = "/api/TeachPlan/AddTeachWeek";
        }
    }
    /// <summary>
    /// 获取筛选日期用的教学周列表
    /// </summary>
    public class GetTeachWeekListForSelectHandler : HttpRequestHandler
    {
        public GetTeachWeekListForSelectHandler(string schoolId)
        {
            Route = "/api/TeachPlan/GetTeachWeekListForSelect";
            AddParameter("schoolId", schoolId);
        }
    }

    /// <summary>
    /// 修改周活动的开始时间和结束时间
    /// </summary>
    public class UpdateActivityTimeHandler : HttpRequestHandler
    {
        public UpdateActivityTimeHandler()
        {
            Route = "/api/TeachPlan/UpdateActivityTime";
        }
    }
    /// <summary>
    /// 删除教学计划中的某个活动
    /// </summary>
    public class DelWeekActivityTypeHandler : HttpRequestHandler
    {
        public DelWeekActivityTypeHandler()
        {
            Route = "/api/TeachPlan/DelWeekActivityType";
        }
    }

    /// <summary>
    /// 获取指定活动列表
    /// </summary>
    public class GetWeekActivityInfoHandler : HttpRequestHandler
    {
        /// <summary>
        /// The three ids are sent in this order: week activity plan, school, teacher.
        /// </summary>
        public GetWeekActivityInfoHandler(string weekActivityPlanId, string schoolId, string teacherId)
        {
            Route = "/api/TeachPlan/GetWeekActivityInfo";
            AddParameter("weekActivityPlanId", weekActivityPlanId);
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
        }
    }

    /// <summary>
    /// 获取指定活动的教学记录列表
    /// </summary>
    public class GetActivityRecordListHandler : HttpRequestHandler
    {
        /// <summary>
        /// A paged record query: the start and end bounds are integers sent as decimal text, so 0
        /// and 19 become "0" and "19".
        /// </summary>
        public GetActivityRecordListHandler(string weekActivityPlanId, string teacherId, int startNum, int endNum)
        {
            Route = "/api/TeachPlan/GetActivityRecordList";
            AddParameter("weekActivityPlanId", weekActivityPlanId);
            AddParameter("teacherId", teacherId);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
    /// <summary>
    /// 获取单个活动列表
    /// </summary>
    public class GetActivityListForSelectHandler : HttpRequestHandler
    {
        /// <summary>
        /// searchName is forwarded as given, without trimming, after the school and grade ids.
        /// </summary>
        public GetActivityListForSelectHandler(string schoolId, string gradeId, string searchName)
        {
            Route = "/api/TeachPlan/GetActivityListForSelect";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeId", gradeId);
            AddParameter("searchName", searchName);
        }
    }

    /// <summary>
    /// 添加活动
    /// </summary>
    public class AddPlanToWeekHandler : HttpRequestHandler
    {
        public AddPlanToWeekHandler()
        {
            Route = "/api/TeachPlan/AddPlanToWeek";
        }
    }

    /// <summary>
    /// 修改活动
    /// </summary>
    public class UpdateActivityHandler : HttpRequestHandler
    {
        public UpdateActivityHandler()
        {
            Route = "/api/TeachPlan/UpdateActivity";
        }
    }
    /// <summary>
    /// 添加活动类型
    /// </summary>
    public class AddActivityTypeHandler : HttpRequestHandler
    {
        public AddActivityTypeHandler()
        {
            Route = "/api/TeachPlan/AddActivityType";
        }
    }

    /// <summary>
    /// 添加教学活动
    /// </summary>
    public class AddWeekActivityTypeHandler : HttpRequestHandler
    {
        public AddWeekActivityTypeHandler()
        {
            Route = "/api/TeachPlan/AddWeekActivityType";
        }
    }

    /// <summary>
    /// 修改教学活动
    /// </summary>
    public class UpdateWeekActivityTypeHandler : HttpRequestHandler
    {
        public UpdateWeekActivityTypeHandler()
        {
            Route = "/api/TeachPlan/UpdateWeekActivityType";
        }
    }

    /// <summary>
    /// 获取筛选用的活动类型
    /// </summary>
    public class GetActivityTypeListForSelectHandler : HttpRequestHandler
    {
        /// <summary>
        /// schoolId is the only filter for the activity type list.
        /// </summary>
        public GetActivityTypeListForSelectHandler(string schoolId)
        {
            Route = "/api/TeachPlan/GetActivityTypeListForSelect";
            AddParameter("schoolId", schoolId);
        }
    }

    /// <summary>
    /// 删除本周主题
    /// </summary>
    public class DelWeekThemeHandler : HttpRequestHandler
    {
        public DelWeekThemeHandler()
        {
            Route = "/api/TeachPlan/DelWeekTheme";
        }
    }

    /// <summary>
    /// 设置本周主题
    /// </summary>
    public class SetWeekThemeHandler : HttpRequestHandler
    {
        public SetWeekThemeHandler()
        {
            Route = "/api/TeachPlan/SetWeekTheme";
        }
    }

    /// <summary>
    /// 添加本周目标
    /// </summary>
    public class AddWeekGoalHandler : HttpRequestHandler
    {
        public AddWeekGoalHandler()
        {
            Route = "/api/TeachPlan/AddWeekGoal";
        }
    }

    /// <summary>
    /// 修改本周目标
    /// </summary>
    public class UpdateWeekGoalHandler : HttpRequestHandler
    {
        public UpdateWeekGoalHandler()
        {
            Route = "/api/TeachPlan/UpdateWeekGoal";
        }
    }

    /// <summary>
    /// 删除本周目标
    /// </summary>
    public class DelWeekGoalHandler : HttpRequestHandler
    {
        public DelWeekGoalHandler()
        {
            Route = "/api/TeachPlan/DelWeekGoal";
        }
    }

    /// <summary>
    /// 获取活动列表
    /// </summary>
    public class GetActivityListHandler : HttpRequestHandler
    {
        /// <summary>
        /// Keyed by weekId alone, unlike the other week queries, which take a school id.
        /// </summary>
        public GetActivityListHandler(string weekId)
        {
            Route = "/api/TeachPlan/GetActivityList";
            AddParameter("weekId", weekId);
        }
    }

    /// <summary>
    /// 点评
    /// </summary>
    public class AddTeachNoteScoreHandler : HttpRequestHandler
    {
        /// <summary>
        /// Appraisal scores are written through the TeachPlan route, not the TeachAppraise routes
        /// used by the appraisal statistics handlers.
        /// </summary>
        public AddTeachNoteScoreHandler()
        {
            Route = "/api/TeachPlan/AddTeachNoteScore";
        }
    }
    /// <summary>
    /// 删除点评
    /// </summary>
    public class DelTeachNoteScoreHandler : HttpRequestHandler
    {
        public DelTeachNoteScoreHandler()
        {
            Route = "/api/TeachPlan/DelTeachNoteScore";
        }
    }

    /// <summary>
    /// The week plan verification handler adds only its route, like the other write handlers here.
    /// </summary>
    public class VerifyWeekPlanHandler : HttpRequestHandler
    {
        public VerifyWeekPlanHandler()
        {
            Route = "/api/TeachPlan/VerifyWeekPlan";
        }
    }

    /// <summary>
    /// 应用教学计划到整班
    /// </summary>
    public class UseWeekPlanToGradeHandler : HttpRequestHandler
    {
        /// <summary>
        /// Applies a week plan across a grade; the constructor carries no grade or week id itself.
        /// </summary>
        public UseWeekPlanToGradeHandler()
        {
            Route = "/api/TeachPlan/UseWeekPlanToGrade";
        }
    }

    /// <summary>
    /// 删除指定教学周教学计划
    /// </summary>
    public class DelWeekPlanHandler : HttpRequestHandler
    {
        public DelWeekPlanHandler()
        {
            Route = "/api/TeachPlan/DelWeekPlan";
        }
    }

    /// <summary>
    /// 获取点评指定班级指定记录的学生列表
    /// </summary>
    public class GetAppraiseStudentListHandler : HttpRequestHandler
    {
        /// <summary>
        /// recordId and classId together select the students listed for appraising one record.
        /// </summary>
        public GetAppraiseStudentListHandler(string recordId, string classId)
        {
            Route = "/api/TeachPlan/GetAppraiseStudentList";
            AddParameter("recordId", recordId);
            AddParameter("classId", classId);
        }
    }
}
