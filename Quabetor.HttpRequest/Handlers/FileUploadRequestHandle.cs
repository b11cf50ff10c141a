/*
 * Two upload handlers built on FileRequestHandler. Its constructor runs first and sets the file
 * server address, and then these constructors set their route and parameters. Both send
 * relativeServerName and isRetainOrigianl, and the piecewise variant also adds an offset and an
 * isLast flag.
 */
namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 断点续传文件
    /// </summary>
    public class UploadCarveFileHandler : FileRequestHandler
    {
        public UploadCarveFileHandler(string relativeServerName, int offset, int isLast, int isRetainOrigianl)
        {
            Route = "/api/FileUpload/UploadCarveFile";
            AddParameter("relativeServerName", relativeServerName);
            // offset and the int flags are sent as decimal text, so isLast 1 becomes "1".
            AddParameter("offset", offset.ToString());
            AddParameter("isLast", isLast.ToString());
            AddParameter("isRetainOrigianl", isRetainOrigianl.ToString());
        }
    }

    public class UploadFileHandler : FileRequestHandler
    {
        public UploadFileHandler(string relativeServerName, int isRetainOrigianl)
        {
            Route = "/api/FileUpload/UploadFile";
            AddParameter("relativeServerName", relativeServerName);
            AddParameter("isRetainOrigianl", isRetainOrigianl.ToString());
        }
    }
}
