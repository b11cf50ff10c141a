/*
 * Describes the teaching theme requests under /api/TeachTheme. Constructors set Route, and the
 * reads also add school, teacher, theme, grade or paging values as named strings, in the order
 * they appear in each constructor. The add, delete and update requests carry no constructor
 * parameters.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddTeachThemeHandler : HttpRequestHandler
    {
        public AddTeachThemeHandler()
        {
            Route = "/api/TeachTheme/AddTeachTheme";
        }
    }
    public class DelTeachThemeHandler : HttpRequestHandler
    {
        public DelTeachThemeHandler()
        {
            Route = "/api/TeachTheme/DelTeachTheme";
        }
    }    
    public class GetTeachThemeInfoHandler : HttpRequestHandler
    {
        public GetTeachThemeInfoHandler(string schoolId,string teacherId,string themeId)
        {
            Route = "/api/TeachTheme/GetTeachThemeInfo";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
            AddParameter("themeId", themeId);
        }
    }
    public class GetTeachThemeListHandler : HttpRequestHandler
    {
        /// <summary>
        /// The search text goes out as searchKey here, where the drawbook and music lists use
        /// searchContent. startNum and endNum become decimal strings, so 0 and 9 give "0" and "9".
        /// </summary>
        public GetTeachThemeListHandler(string schoolId, string teacherId, string gradeLevel, string searchKey, int startNum, int endNum)
        {
            Route = "/api/TeachTheme/GetTeachThemeList";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
            AddParameter("gradeLevel", gradeLevel);
            AddParameter("searchKey", searchKey);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
    public class UpdateTeachThemeHandler : HttpRequestHandler
    {
        public UpdateTeachThemeHandler()
        {
            Route = "/api/TeachTheme/UpdateTeachTheme";
        }
    }
    /// <summary>
    /// Takes only themeId, while GetTeachThemeInfoHandler above also sends schoolId and teacherId.
    /// </summary>
    public class GetThemeDetailForUpdateHandler : HttpRequestHandler
    {
        public GetThemeDetailForUpdateHandler(string themeId)
        {
            Route = "/api/TeachTheme/GetThemeDetailForUpdate";
            AddParameter("themeId", themeId);
        }
    }
    /// <summary>
    /// The class name says ThemeGrade, but the route's last segment is GetGradeList. It still sits
    /// under /api/TeachTheme and sends schoolId, then teacherId.
    /// </summary>
    public class GetThemeGradeListHandler : HttpRequestHandler
    {
        public GetThemeGradeListHandler(string schoolId, string teacherId)
        {
            Route = "/api/TeachTheme/GetGradeList";
            AddParameter("schoolId", schoolId);
            AddParameter("teacherId", teacherId);
        }
    }
}
