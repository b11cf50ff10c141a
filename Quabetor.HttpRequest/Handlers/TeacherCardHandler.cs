/*
 * Describes the teacher card requests under /api/TeacherCard. These are a card list filtered by
 * schoolId and searchContent, a lookup by card number, and bind and unbind requests that set only
 * their routes. They mirror the student card requests but have no class filter or status query.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetTeacherCardListHandler : HttpRequestHandler
    {
        public GetTeacherCardListHandler(string schoolId, string searchContent)
        {
            Route = "/api/TeacherCard/GetTeacherCardList";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
        }
    }
    public class GetTeacherCardByCardNoHandler : HttpRequestHandler
    {
        public GetTeacherCardByCardNoHandler(string cardNo)
        {
            Route = "/api/TeacherCard/GetTeacherCardByCardNo";
            AddParameter("cardNo", cardNo);
        }
    }
    public class BindTeacherCardHandler : HttpRequestHandler
    {
        public BindTeacherCardHandler()
        {
            Route = "/api/TeacherCard/BindTeacherCard";
        }
    }
    public class UnBindTeacherCardHandler : HttpRequestHandler
    {
        public UnBindTeacherCardHandler()
        {
            Route = "/api/TeacherCard/UnBindTeacherCard";
        }
    }
}
