/*
 * Describes the teaching appraisal requests under /api/TeachAppraise. They cover appraisal fields,
 * appraisals looked up by field, their order and status, and appraisal levels. Each class does its
 * setup in its constructor by assigning Route. The read requests also add their keys as named
 * string parameters: fieldId for the per-field list and count, appraiseId for the edit lookup, and
 * schoolId with gradeLevel for the field list. The add, delete and update requests and the guide
 * target selection list set the route alone.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddAppraiseHandler : HttpRequestHandler
    {
        public AddAppraiseHandler()
        {
            Route = "/api/TeachAppraise/AddAppraise";
        }
    }

    public class AddAppraiseFieldHandler : HttpRequestHandler
    {
        public AddAppraiseFieldHandler()
        {
            Route = "/api/TeachAppraise/AddAppraiseField";
        }
    }

    public class AddDefaultAppraiseHandler : HttpRequestHandler
    {
        public AddDefaultAppraiseHandler()
        {
            Route = "/api/TeachAppraise/AddDefaultAppraise";
        }
    }

    public class DelAppraiseHandler : HttpRequestHandler
    {
        public DelAppraiseHandler()
        {
            Route = "/api/TeachAppraise/DelAppraise";
        }
    }

    public class DelAppraiseFieldHandler : HttpRequestHandler
    {
        public DelAppraiseFieldHandler()
        {
            Route = "/api/TeachAppraise/DelAppraiseField";
        }
    }

    /// <summary>
    /// The class name and the route both spell Apraise with one p, so changing either spelling
    /// changes the path that is requested.
    /// </summary>
    public class DelApraiseLevelHandler : HttpRequestHandler
    {
        public DelApraiseLevelHandler()
        {
            Route = "/api/TeachAppraise/DelApraiseLevel";
        }
    }

    public class GetAppraiseFieldListHandler : HttpRequestHandler
    {
        public GetAppraiseFieldListHandler(string schoolId, string gradeLevel)
        {
            Route = "/api/TeachAppraise/GetAppraiseFieldList";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeLevel", gradeLevel);
        }
    }

    /// <summary>
    /// Takes no arguments, unlike the other list reads in this group, so it sends no school or
    /// grade filter.
    /// </summary>
    public class GetGuideTargetListForSelectHandler : HttpRequestHandler
    {
        public GetGuideTargetListForSelectHandler()
        {
            Route = "/api/TeachAppraise/GetGuideTargetListForSelect";
        }
    }

    public class GetAppraiseForUpdateHandler : HttpRequestHandler
    {
        public GetAppraiseForUpdateHandler(string appraiseId)
        {
            Route = "/api/TeachAppraise/GetAppraiseForUpdate";
            AddParameter("appraiseId", appraiseId);
        }
    }

    /// <summary>
    /// GetAppraiseCountHandler below takes the same single fieldId, so the list and the count for a
    /// field are built from the same key.
    /// </summary>
    public class GetAppraiseListHandler : HttpRequestHandler
    {
        public GetAppraiseListHandler(string fieldId)
        {
            Route = "/api/TeachAppraise/GetAppraiseList";
            AddParameter("fieldId", fieldId);
        }
    }

    public class UpdateAppraiseHandler : HttpRequestHandler
    {
        public UpdateAppraiseHandler()
        {
            Route = "/api/TeachAppraise/UpdateAppraise";
        }
    }

    public class UpdateAppraiseFieldHandler : HttpRequestHandler
    {
        public UpdateAppraiseFieldHandler()
        {
            Route = "/api/TeachAppraise/UpdateAppraiseField";
        }
    }

    /// <summary>
    /// Field order and appraisal order use separate routes: this one is for fields, and
    /// UpdateAppraiseOrderHandler is for appraisals.
    /// </summary>
    public class UpdateAppraiseFieldOrderHandler : HttpRequestHandler
    {
        public UpdateAppraiseFieldOrderHandler()
        {
            Route = "/api/TeachAppraise/UpdateAppraiseFieldOrder";
        }
    }

    public class UpdateAppraiseOrderHandler : HttpRequestHandler
    {
        public UpdateAppraiseOrderHandler()
        {
            Route = "/api/TeachAppraise/UpdateAppraiseOrder";
        }
    }

    public class GetAppraiseCountHandler : HttpRequestHandler
    {
        public GetAppraiseCountHandler(string fieldId)
        {
            Route = "/api/TeachAppraise/GetAppraiseCount";
            AddParameter("fieldId", fieldId);
        }
    }

    public class UpdateFieldStatusHandler : HttpRequestHandler
    {
        public UpdateFieldStatusHandler()
        {
            Route = "/api/TeachAppraise/UpdateFieldStatus";
        }
    }
}
