/*
 * Handlers for filter-list endpoints, each setting Route and its parameters in the constructor for
 * a later Get or Post call on the instance.
 */
namespace Quabetor.HttpRequest.Handlers
{
    #region 筛选相关
    /// <summary>
    /// 获取学年列表（用于筛选）
    /// </summary>
    public class GetYearListForFilterHandler : HttpRequestHandler
    {
        public GetYearListForFilterHandler(string schoolId)
        {
            Route = "/api/Filter/GetYearListForFilter";
            AddParameter("schoolId", schoolId);
        }
    }

    /// <summary>
    /// 按学年获取年级列表（用于筛选）
    /// </summary>
    public class GetGradeListForFilterHandler : HttpRequestHandler
    {
        public GetGradeListForFilterHandler(string yearId, bool isContainAll)
        {
            Route = "/api/Filter/GetGradeListForFilter";
            AddParameter("yearId", yearId);
            // bool.ToString() sends "True" or "False" with a capital first letter; isContainEmpty
            // below is converted the same way.
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }

    /// <summary>
    /// 按学年和年级获取班级列表(用于筛选)
    /// </summary>
    public class GetClassListForFilterHandler : HttpRequestHandler
    {
        public GetClassListForFilterHandler(string yearId, string gradeId, bool isContainAll)
        {
            Route = "/api/Filter/GetClassListForFilter";
            AddParameter("yearId", yearId);
            AddParameter("gradeId", gradeId);
            // The three keys are added in the order yearId, gradeId, isContainAll, which is also
            // their order in a signed query string.
            AddParameter("isContainAll", isContainAll.ToString());
        }
    }

    /// <summary>
    /// 获取学校部门列表
    /// </summary>
    public class GetSchoolDepartmentListHandler : HttpRequestHandler
    {
        public GetSchoolDepartmentListHandler(string schoolId,bool isContainEmpty)
        {
            Route = "/api/Filter/GetSchoolDepartmentList";
            AddParameter("schoolId", schoolId);
            AddParameter("isContainEmpty", isContainEmpty.ToString());
        }
    }

    /// <summary>
    /// 获取省份列表
    /// </summary>
    public class GetProvinceListHandler : HttpRequestHandler
    {
        /// <summary>
        /// No parameters, so Parameters stays null and only the route is sent.
        /// </summary>
        public GetProvinceListHandler()
        {
            Route = "/api/Filter/GetProvinceList";
        }
    }

    /// <summary>
    /// 获取城市列表
    /// </summary>
    public class GetCityListHandler : HttpRequestHandler
    {
        public GetCityListHandler(string provinceId)
        {
            Route = "/api/Filter/GetCityList";
            // provinceId is added as passed; a null value still adds the key.
            AddParameter("provinceId", provinceId);
        }
    }

    #endregion
}
