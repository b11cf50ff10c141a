// 软件 API 的替身（stand-in）：/api/Soft 软件信息（接口地址、文件地址、上传路径、新版本）。
using System.IO;

namespace SchoolApi.Routes
{
    public class SoftRoutes : IRoutes
    {
        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/Soft/GetSoftInfoById", GetSoftInfoById);
            // 新版本安装包由本服务提供下载
            var nv = db.Settings.Soft.NewVersion;
            if (nv != null && !string.IsNullOrEmpty(nv.Installer) && File.Exists(nv.Installer))
            {
                db.Files[InstallerPath(nv)] = new MemoryStream(File.ReadAllBytes(nv.Installer));
            }
        }

        static string InstallerPath(NewVersionSettings nv)
        {
            return "/soft/" + Path.GetFileName(nv.Installer);
        }

        /// <summary>
        /// ApiUrl、FileUrl、BaseUrl 都指向本服务；NewVersion 只在设置了更高的版本号和安装包时给出
        /// </summary>
        ApiReply GetSoftInfoById(ApiRequest r)
        {
            var soft = db.Settings.Soft;
            var nv = soft.NewVersion;
            object newVersion = null;
            if (nv != null && nv.VersionNum > r.Int("versionNum") && db.Files.ContainsKey(InstallerPath(nv)))
            {
                newVersion = new { VersionNum = nv.VersionNum, DownloadPath = db.BaseUrl + InstallerPath(nv) };
            }
            return ApiReply.Ok(new
            {
                VersionNum = soft.VersionNum,
                ApiUrl = db.BaseUrl,
                FileUrl = db.BaseUrl,
                BaseUrl = db.BaseUrl,
                PathCourseware = "/upload/courseware/",
                PathDrawbook = "/upload/drawbook/",
                PathMusic = "/upload/music/",
                PathNotice = "/upload/notice/",
                PathSchoolLogo = "/upload/school/",
                PathTeachCase = "/upload/teachcase/",
                PathTeachTheme = "/upload/teachtheme/",
                PathTeacherPhoto = "/upload/teacher/",
                NewVersion = newVersion
            });
        }
    }
}
