/*
 * Describes the student card requests under /api/StudentCard. These cover listing cards, looking
 * one up by card number and reading a card's status, plus phone relation, binding, unbinding and
 * user actions. The three lookups add their filters as named string parameters. The five other
 * requests set Route alone in their constructors. Unbinding has two separate routes, UnBindCard
 * and UnBindCardByCardNo.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentCardListHandler : HttpRequestHandler
    {
        public GetStudentCardListHandler(string schoolId, string classId, string searchContent)
        {
            Route = "/api/StudentCard/GetStudentCardList";
            AddParameter("schoolId", schoolId);
            AddParameter("classId", classId);
            AddParameter("searchContent", searchContent);
        }
    }
    public class GetStudentCardByCardNoHandler : HttpRequestHandler
    {
        public GetStudentCardByCardNoHandler(string cardNo)
        {
            Route = "/api/StudentCard/GetStudentCardByCardNo";
            AddParameter("cardNo", cardNo);
        }
    }
    public class GetCardStatusHandler : HttpRequestHandler
    {
        /// <summary>
        /// Unlike GetStudentCardByCardNoHandler, the status query also sends schoolId, added after
        /// cardNo.
        /// </summary>
        public GetCardStatusHandler(string cardNo, string schoolId)
        {
            Route = "/api/StudentCard/GetCardStatus";
            AddParameter("cardNo", cardNo);
            AddParameter("schoolId", schoolId);
        }
    }
    public class IsRelatedByPhoneHandler : HttpRequestHandler
    {
        public IsRelatedByPhoneHandler()
        {
            Route = "/api/StudentCard/IsRelatedByPhone";
        }
    }
    public class BindCardHandler : HttpRequestHandler
    {
        public BindCardHandler()
        {
            Route = "/api/StudentCard/BindCard";
        }
    }
    /// <summary>
    /// Although named AddUser, this request goes to the /api/StudentCard route group, not
    /// /api/Account.
    /// </summary>
    public class AddUserHandler : HttpRequestHandler
    {
        public AddUserHandler()
        {
            Route = "/api/StudentCard/AddUser";
        }
    }
    public class UnBindCardHandler : HttpRequestHandler
    {
        public UnBindCardHandler()
        {
            Route = "/api/StudentCard/UnBindCard";
        }
    }
    public class UnBindCardByCardNoHandler : HttpRequestHandler
    {
        public UnBindCardByCardNoHandler()
        {
            Route = "/api/StudentCard/UnBindCardByCardNo";
        }
    }
}
