/*
 * Holds process-wide static state: session fields filled in after login, school and term details,
 * service addresses, local folder paths, file-dialog filters and a shared cancellation source. The
 * folder properties create their directory on every read, so callers can use the returned path at
 * once. It also offers DoEvents to flush pending dispatcher work, and StartAuthorware to launch an
 * external program and re-activate a window when that program exits.
 */
using IxroVo.CoreLibrary.Models;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace IxroVo.CoreLibrary.CoreBase
{
    /// <summary>
    /// 全局配置：登录会话信息、软件设置与本地目录
    /// </summary>
    public static class ConfigBase
    {
        #region 登录用户信息（登录后由程序赋值）
        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool IsLogin { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public static string UserId { get; set; }
        /// <summary>
        /// 登录账号
        /// </summary>
        public static string UserAccount { get; set; }
        /// <summary>
        /// 登录密码（明文，用于修改密码时核对）
        /// </summary>
        public static string UserPassword { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public static string UserName { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        public static string UserPhoto { get; set; }
        /// <summary>
        /// JWT令牌
        /// </summary>
        public static string JWTToken { get; set; }
        /// <summary>
        /// 是否超级管理员
        /// </summary>
        public static bool IsSuperAdmin { get; set; }
        public static string RoleId { get; set; }
        public static string RoleName { get; set; }
        public static string DepartmentId { get; set; }
        public static string DepartmentName { get; set; }
        /// <summary>
        /// 教学角色类型
        /// </summary>
        public static int TeachRoleType { get; set; }
        /// <summary>
        /// 管理的年级
        /// </summary>
        public static string ManageGradeLevels { get; set; }
        #endregion

        #region 学校与学年学期
        public static string SchoolId { get; set; }
        public static string SchoolName { get; set; }
        public static string SchoolLogo { get; set; }
        /// <summary>
        /// 是否使用身份证作为卡片
        /// </summary>
        public static bool UseIdentityCard { get; set; }
        public static string CurrentYearId { get; set; }
        public static string CurrentYearName { get; set; }
        public static DateTime CurrentYearStartDate { get; set; }
        public static DateTime CurrentYearEndDate { get; set; }
        public static string CurrentSemesterId { get; set; }
        public static string CurrentSemesterName { get; set; }
        public static DateTime CurrentSemesterStartDate { get; set; }
        public static DateTime CurrentSemesterEndDate { get; set; }
        #endregion

        #region 网址
        public static string ClassDynamicUrl { get; set; }
        public static string SchoolNewUrl { get; set; }
        public static string QuestionnaireUrl { get; set; }
        /// <summary>
        /// 编辑器网址
        /// </summary>
        public static string QuabetorEditorUrl { get; set; }

        /// <summary>
        /// Read once when the class initializes. A missing key falls back to the local address, and
        /// the setter changes the value only for this run.
        /// </summary>
        private static string softApiAddress = ConfigurationManager.AppSettings["SoftApiAddress"] ?? "http://127.0.0.1:5080/";
        /// <summary>
        /// 软件接口地址（配置文件 appSettings 的 SoftApiAddress，默认本机）
        /// </summary>
        public static string SoftApiAddress
        {
            get { return softApiAddress; }
            set { softApiAddress = value; }
        }

        /// <summary>
        /// 软件配置信息（启动时从软件接口获取）
        /// </summary>
        public static SoftInfoModel SoftConfigInfo { get; set; }
        #endregion

        #region 本地目录
        /// <summary>
        /// 数据根目录
        /// </summary>
        private static string DataDirectory
        {
            // Rebuilt and re-created on each access. CreateDirectory does nothing when the folder
            // already exists, so every path property below makes sure its folder exists before
            // returning.
            get { return CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IxroVo", "SchoolPlat")); }
        }

        /// <summary>
        /// Returns the path it was given so the getters can create and return in one expression.
        /// </summary>
        private static string CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// 用户信息配置文件
        /// </summary>
        public static string AppUserInfoIniFilePath
        {
            // Only the data folder is created here, not the file itself.
            get { return Path.Combine(DataDirectory, "AppUserInfo.ini"); }
        }

        /// <summary>
        /// 下载目录（以分隔符结尾）
        /// </summary>
        public static string DownloadDataDirectory
        {
            // The trailing separator lets callers append file names by plain string concatenation.
            get { return CreateDirectory(Path.Combine(DataDirectory, "Download")) + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// 绘本页缓存目录
        /// </summary>
        public static string DrawbookPageDirectory
        {
            // Unlike the download and authentication folders, this path has no trailing separator,
            // so join it with Path.Combine.
            get { return CreateDirectory(Path.Combine(DataDirectory, "DrawbookPage")); }
        }

        /// <summary>
        /// 本机验证记录目录（以分隔符结尾）
        /// </summary>
        public static string AuthenticationDirectory
        {
            get { return CreateDirectory(Path.Combine(DataDirectory, "Authentication")) + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// VLC库目录
        /// </summary>
        public static DirectoryInfo VlcLibDirectory { get; set; }
        #endregion

        #region 文件过滤
        /// <summary>
        /// Filters use the file dialog "description|patterns" form. They are writable fields, so
        /// any code can change them for the whole process.
        /// </summary>
        public static string ImageFilter = "图片文件(*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";
        public static string VideoFilter = "视频文件(*.avi;*.mpg;*.3gp;*.mov;*.flv;*.mp4;*.wmv)|*.avi;*.mpg;*.3gp;*.mov;*.flv;*.mp4;*.wmv";
        public static string SoundFilter = "音频文件(*.mp3;*.wav)|*.mp3;*.wav";
        #endregion

        #region 取消任务
        /// <summary>
        /// 当前界面后台任务的取消源
        /// </summary>
        public static CancellationTokenSource CancellationToken { get; private set; } = new CancellationTokenSource();

        /// <summary>
        /// 取消上一界面的任务并重新生成取消源
        /// </summary>
        public static void ResetCancellationTokenSource()
        {
            // Cancel comes first so that every token handed out from the old source is signalled.
            // The source is then replaced so that work started afterwards gets an uncancelled
            // token. Swapping first would leave earlier tasks running.
            CancellationToken.Cancel();
            CancellationToken = new CancellationTokenSource();
        }
        #endregion

        /// <summary>
        /// 处理当前消息队列中的消息（刷新界面）
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Background priority is below input and render, so the callback that ends the nested
            // frame runs only after that pending work. It is queued on the calling thread's
            // dispatcher, so this must run on a UI thread.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            // Blocks in a nested message loop until the queued callback sets Continue to false.
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// 打开课件编辑器
        /// </summary>
        /// <param name="type">0 编辑课件 1 授课</param>
        /// <param name="coursewareId">课件ID</param>
        /// <param name="owner">编辑器关闭后重新激活的窗口</param>
        public static void StartAuthorware(int type, string coursewareId, Window owner)
        {
            Process p = new Process();
            // The arguments are the type, then the id in quotes: type 1 and id abc give 1 "abc".
            // The quotes keep an id with spaces as one argument.
            p.StartInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Growing.AuthorwareCenter.exe"), string.Format("{0} \"{1}\"", type, coursewareId));
            // Must be set before Start, or Exited is not raised.
            p.EnableRaisingEvents = true;
            p.Exited += (s, e) =>
            {
                if (owner != null)
                {
                    // Exited is raised on a worker thread, so activation is passed to the owner's
                    // dispatcher.
                    owner.Dispatcher.BeginInvoke(new Action(() => owner.Activate()));
                }
            };
            // Returns at once; the caller is not blocked while the editor runs.
            p.Start();
        }
    }
}
