namespace IxroVo.CoreLibrary.Models
{
    /// <summary>
    /// 软件配置信息（软件接口 GetSoftInfoById 返回）
    /// </summary>
    public class SoftInfoModel
    {
        /// <summary>
        /// 学校接口地址
        /// </summary>
        public string ApiUrl { get; set; }
        /// <summary>
        /// 文件服务器地址
        /// </summary>
        public string FileUrl { get; set; }
        /// <summary>
        /// 资源网址根路径
        /// </summary>
        public string BaseUrl { get; set; }

        #region 服务器上传路径
        public string PathTeacherPhoto { get; set; }
        public string PathSchoolLogo { get; set; }
        public string PathDrawbook { get; set; }
        public string PathMusic { get; set; }
        public string PathNotice { get; set; }
        public string PathCourseware { get; set; }
        public string PathTeachCase { get; set; }
        public string PathTeachTheme { get; set; }
        #endregion

        /// <summary>
        /// 最新版本，没有新版本时为空
        /// </summary>
        public SoftVersionModel NewVersion { get; set; }
    }

    /// <summary>
    /// 软件版本
    /// </summary>
    public class SoftVersionModel
    {
        /// <summary>
        /// 版本号（与程序集版本的 Revision 比较）
        /// </summary>
        public int VersionNum { get; set; }
        /// <summary>
        /// 安装包下载地址
        /// </summary>
        public string DownloadPath { get; set; }
    }
}
