/*
 * Targets the Workbook GetStudentFileList route, passing yearId and studentId as named parameters
 * exactly as given.
 */
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetStudentFileListHandler:HttpRequestHandler
    {
        public GetStudentFileListHandler( string yearId,  string studentId)
        {
            Route = "/api/Workbook/GetStudentFileList";
            AddParameter("yearId", yearId);
            AddParameter("studentId",studentId);
        }
    }
}
