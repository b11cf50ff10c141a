/*
 * Requests a page of series for a school; startNum and onePageNum are sent as int.ToString() text,
 * so a start of 20 with 10 per page becomes "20" and "10".
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSeriesListHandler:HttpRequestHandler
    {
        public GetSeriesListHandler(string schoolId,int startNum,int onePageNum)
        {
            Route = "/api/Courseware/GetSeriesList";
            AddParameter("schoolId", schoolId);
            AddParameter("startNum", startNum.ToString());
            AddParameter("onePageNum", onePageNum.ToString());
        }
    }
}
