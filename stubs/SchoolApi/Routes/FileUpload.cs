// 文件服务器的替身（stand-in）：/api/FileUpload 分片上传与整个上传，文件按路径保存在内存中。
using System.IO;

namespace SchoolApi.Routes
{
    public class FileUploadRoutes : IRoutes
    {
        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/FileUpload/UploadCarveFile", UploadCarveFile);
            api.Add("/api/FileUpload/UploadFile", UploadFile);
        }

        /// <summary>
        /// 分片按顺序追加：offset 为 0 时重新开始；offset 与已收长度不符的分片不收；
        /// 答复的 StartOffset 是下一片的起点
        /// </summary>
        ApiReply UploadCarveFile(ApiRequest r)
        {
            string path = Store.FilePath(r["relativeServerName"]);
            if (path == null || r.FileBytes == null) return ApiReply.Fail(Status.ParamError, "缺少文件路径或内容");
            int offset = r.Int("offset");
            MemoryStream file;
            if (offset == 0 || !db.Files.TryGetValue(path, out file))
            {
                file = new MemoryStream();
                db.Files[path] = file;
            }
            bool accepted = offset == file.Length;
            if (accepted)
            {
                file.Seek(0, SeekOrigin.End);
                file.Write(r.FileBytes, 0, r.FileBytes.Length);
            }
            return ApiReply.Ok(new { IsSuccess = accepted, StartOffset = (int)file.Length, Msg = accepted ? string.Empty : "偏移量不符" });
        }

        ApiReply UploadFile(ApiRequest r)
        {
            string path = Store.FilePath(r["relativeServerName"]);
            if (path == null || r.FileBytes == null) return ApiReply.Fail(Status.ParamError, "缺少文件路径或内容");
            var file = new MemoryStream();
            file.Write(r.FileBytes, 0, r.FileBytes.Length);
            db.Files[path] = file;
            return ApiReply.Ok(new { IsSuccess = true, StartOffset = r.FileBytes.Length, Msg = string.Empty });
        }
    }
}
