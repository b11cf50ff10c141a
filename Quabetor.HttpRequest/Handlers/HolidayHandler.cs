/*
 * Describes the requests for the holiday endpoints under /api/Holiday. Each class sets Route in
 * its constructor. The two month queries also add schoolId, year and month as named string
 * parameters. The year list, add and delete requests carry no constructor parameters.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetHolidayYearListHandler : HttpRequestHandler
    {
        public GetHolidayYearListHandler()
        {
            Route = "/api/Holiday/GetHolidayYearList";
        }
    }
    public class GetHolidaysListHandler : HttpRequestHandler
    {
        /// <summary>
        /// year and month are passed through as given strings, so the caller decides their text
        /// form. GetHolidaysDayListHandler below adds the same three names in the same order to a
        /// different route.
        /// </summary>
        public GetHolidaysListHandler(string schoolId, string year, string month)
        {
            Route = "/api/Holiday/GetHolidaysList";
            AddParameter("schoolId", schoolId);
            AddParameter("year", year);
            AddParameter("month", month);
        }
    }
    public class GetHolidaysDayListHandler : HttpRequestHandler
    {
        public GetHolidaysDayListHandler(string schoolId, string year, string month)
        {
            Route = "/api/Holiday/GetHolidaysDayList";
            AddParameter("schoolId", schoolId);
            AddParameter("year", year);
            AddParameter("month", month);
        }
    }
    public class AddHolidaysHandler : HttpRequestHandler
    {
        public AddHolidaysHandler()
        {
            Route = "/api/Holiday/AddHolidays";
        }
    }
    public class DelHolidaysHandler : HttpRequestHandler
    {
        public DelHolidaysHandler()
        {
            Route = "/api/Holiday/DelHolidays";
        }
    }
}
