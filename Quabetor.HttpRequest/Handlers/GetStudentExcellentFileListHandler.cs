/*
 * Targets the Workbook GetStudentExcellentFileList route for one student in one school year,
 * passing yearId and studentId unchanged.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentExcellentFileListHandler : HttpRequestHandler
    {
        public GetStudentExcellentFileListHandler( string yearId,string studentId)
        {
            Route = "/api/Workbook/GetStudentExcellentFileList";
            AddParameter("yearId", yearId);
            AddParameter("studentId", studentId);
        }
    }
}
