/*
 * Describes the requests for the drawbook endpoints under /api/Drawbook. Each class derives from
 * HttpRequestHandler and does all its setup in its constructor: it assigns Route a fixed path,
 * then passes any identifier, search text or paging bound to AddParameter as a named string. The
 * classes share no state, and three of them take no arguments and set only the route.
 */
using IxroVo;


namespace Quabetor.HttpRequest.Handlers
{
    public class GetSingleDrawbookHandler : HttpRequestHandler
    {
        public GetSingleDrawbookHandler(string bookId)
        {
            Route = "/api/Drawbook/GetSingleDrawbook";
            AddParameter("bookId", bookId);
        }
    }
    public class AddDrawbookHandler : HttpRequestHandler
    {
        public AddDrawbookHandler()
        {
            Route = "/api/Drawbook/AddDrawbook";
        }
    }
    public class UpdateDrawbookHandler : HttpRequestHandler
    {
        public UpdateDrawbookHandler()
        {
            Route = "/api/Drawbook/UpdateDrawbook";
        }
    }
    public class DelDrawbookHandler : HttpRequestHandler
    {
        public DelDrawbookHandler()
        {
            Route = "/api/Drawbook/DelDrawbook";
        }

    }
    /// <summary>
    /// The class name and the route both read GetGrowingrawbookListNum, as written. It takes the
    /// same searchContent as the list request below but no paging bounds.
    /// </summary>
    public class GetGrowingrawbookListNumHandler : HttpRequestHandler
    {
        public GetGrowingrawbookListNumHandler(string searchContent)
        {
            Route = "/api/Drawbook/GetGrowingrawbookListNum";
            AddParameter("searchContent", searchContent);
        }
    }
    public class GetGrowingDrawbookListHandler : HttpRequestHandler
    {
        public GetGrowingDrawbookListHandler(string searchContent, int startNum, int endNum)
        {
            Route = "/api/Drawbook/GetGrowingDrawbookList";
            AddParameter("searchContent", searchContent);
            // startNum and endNum are sent as decimal text, so 0 and 20 become "0" and "20". No
            // check is made here that startNum is not above endNum.
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
}
