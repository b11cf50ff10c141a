/*
 * Describes the requests for the music endpoints under /api/Music, covering both music items and
 * music types. Each constructor sets Route, and the read requests also add their filters as named
 * string parameters. GetMusicListNumberHandler takes the same typeId, schoolId and searchContent
 * as GetMusicListHandler, without the paging bounds, so the two can be built from matching
 * filters. The five add, delete and update requests set only the route.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetMusicListHandler : HttpRequestHandler
    {
        public GetMusicListHandler(string typeId, string schoolId, string searchContent, int startNum, int endNum)
        {
            Route = "/api/Music/GetMusicList";
            AddParameter("typeId", typeId);
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
            // The integer bounds are converted with ToString, so startNum 10 and endNum 19 give
            // "10" and "19".
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }
    public class GetMusicListNumberHandler : HttpRequestHandler
    {
        public GetMusicListNumberHandler(string typeId, string schoolId, string searchContent)
        {
            Route = "/api/Music/GetMusicListNumber";
            AddParameter("typeId", typeId);
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
        }
    }
    public class GetAllMusicTypeHandler : HttpRequestHandler
    {
        /// <summary>
        /// Only schoolId is sent for the type list; no typeId or search text goes with it.
        /// </summary>
        public GetAllMusicTypeHandler(string schoolId)
        {
            Route = "/api/Music/GetAllMusicType";
            AddParameter("schoolId", schoolId);
        }
    }
    public class AddMusicHandler : HttpRequestHandler
    {
        public AddMusicHandler()
        {
            Route = "/api/Music/AddMusic";
        }
    }
    public class DelMusicHandler : HttpRequestHandler
    { 
        public DelMusicHandler()
        {
            Route = "/api/Music/DelMusic";
        }
    }
    public class AddMusicTypeHandler : HttpRequestHandler
    {
        public AddMusicTypeHandler()
        {
            Route = "/api/Music/AddMusicType";
        }
    }
    public class UpdateMusicTypeHandler : HttpRequestHandler
    {
        public UpdateMusicTypeHandler()
        {
            Route = "/api/Music/UpdateMusicType";
        }
    }
    public class DelMusicTypeHandler : HttpRequestHandler
    {
        public DelMusicTypeHandler()
        {
            Route = "/api/Music/DelMusicType";
        }
    }

}
