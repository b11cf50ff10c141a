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
            var soft = db.Settings.Soft;
            if (!string.IsNullOrEmpty(soft.Installer) && File.Exists(soft.Installer))
            {
                db.Files[InstallerPath()] = new MemoryStream(File.ReadAllBytes(soft.Installer));
            }
        }

        string InstallerPath()
        {
            return "/soft/" + Path.GetFileName(db.Settings.Soft.Installer);
        }

        /// <summary>
        /// SoftInfoModel：ApiUrl、FileUrl、BaseUrl 都指向本服务；NewVersion 只在设置的版本号高于客户端的且有安装包时给出
        /// </summary>
        ApiReply GetSoftInfoById(ApiRequest r)
        {
            var soft = db.Settings.Soft;
            object newVersion = null;
            if (soft.VersionNum > r.Int("versionNum") && db.Files.ContainsKey(InstallerPath()))
            {
                newVersion = new { VersionNum = soft.VersionNum, DownloadPath = db.BaseUrl + InstallerPath() };
            }
            return ApiReply.Ok(new
            {
                ApiUrl = db.BaseUrl,
                FileUrl = db.BaseUrl,
                BaseUrl = db.BaseUrl,
                PathTeacherPhoto = "/upload/teacher/",
                PathSchoolLogo = "/upload/school/",
                PathDrawbook = "/upload/drawbook/",
                PathMusic = "/upload/music/",
                PathNotice = "/upload/notice/",
                PathCourseware = "/upload/courseware/",
                PathTeachCase = "/upload/teachcase/",
                PathTeachTheme = "/upload/teachtheme/",
                NewVersion = newVersion
            });
        }
    }
}
