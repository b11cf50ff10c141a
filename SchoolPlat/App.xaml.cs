/*
 * Starts the WPF client and prepares it before any window opens. OnStartup waits for a previous
 * process whose id may be passed as the first argument, then closes every other instance with the
 * same process name. It applies a zh-CN culture with fixed date and time formats, then runs three
 * chained tasks. The first reads the server clock, the second reports the client version and may
 * launch an updater, and the last returns to the UI thread. There it loads the language and theme
 * resources, then shows the login window, a prompt to install a missing runtime, or a network
 * error. InstallVCLib and the process-id argument work as a pair: the app closes itself and a
 * fresh copy waits for the old one to exit.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.Models;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace SchoolPlat
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Both handlers are attached here so they are already active when OnStartup runs.
        /// </summary>
        public App()
        {
            this.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Writes the culture into CultureInfo's private static default fields through reflection,
        /// so threads created later start with it rather than the system culture.
        /// </summary>
        private void SetDefaultCulture(CultureInfo culture)
        {
            Type type = typeof(CultureInfo);
            try
            {
                // If the first field is missing, the exception also skips the UI-culture line
                // below it; the error is swallowed.
                type.InvokeMember("s_userDefaultCulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
                type.InvokeMember("s_userDefaultUICulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
            }
            catch { }
            try
            {
                // A second naming of the same fields gets its own try block, so a failure on
                // either naming does not stop the other from being tried.
                type.InvokeMember("m_userDefaultCulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
                type.InvokeMember("m_userDefaultUICulture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, culture, new object[] { culture });
            }
            catch { }
        }

        /// <summary>
        /// Returns true only if some Uninstall subkey has a BundleUpgradeCode multi-string value
        /// containing the given code; any registry exception gives false.
        /// </summary>
        private bool CheckVCLib()
        {
            try
            {
                var reg = Microsoft.Win32.Registry.LocalMachine;
                string regPath = string.Empty;
                // On a 64-bit OS the 32-bit uninstall entries live under Wow6432Node, so that
                // branch is searched there.
                if (Environment.Is64BitOperatingSystem)
                {
                    regPath = "Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                }
                else
                {
                    regPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                }
                bool isFind = false;
                var root = reg.OpenSubKey(regPath);
                if (root != null && root.SubKeyCount > 0)
                {
                    var keys = root.GetSubKeyNames();
                    foreach (var k in keys)
                    {
                        // Stops the outer loop once the inner loop has found a match.
                        if (isFind) break;
                        var subRoot = root.OpenSubKey(k);
                        if (subRoot.ValueCount > 0)
                        {
                            var values = subRoot.GetValueNames();
                            foreach (var v in values)
                            {
                                if (v == "BundleUpgradeCode")
                                {
                                    var subValue = subRoot.GetValue(v);
                                    // BundleUpgradeCode is a REG_MULTI_SZ value, so it is read as
                                    // string[]; a value of any other type is ignored.
                                    if (subValue != null && subValue is string[] && (subValue as string[]).Contains("{F899BAD3-98ED-308E-A905-56B5338963FF}"))
                                    {
                                        isFind = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                return isFind;
            }
            catch { return false; }
        }

        /// <summary>
        /// Runs the bundled installer and blocks until it finishes, then shuts the app down and
        /// starts a new copy, passing its own process id.
        /// </summary>
        private void InstallVCLib()
        {
            var p = new ProcessStartInfo();
            p.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vc++", "vcredist_x86.exe");
            var pl = Process.Start(p);
            pl.WaitForExit();
            // Shutdown does not end this method, so the relaunch below still runs; the new copy's
            // OnStartup waits on the id passed in param until this process has exited.
            Application.Current.Shutdown();
            // MainModule.FileName is already an absolute path, so Path.Combine returns it
            // unchanged.
            string path = Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule.FileName);
            string param = Process.GetCurrentProcess().Id.ToString();
            Process.Start(path, param);
        }

        /// <summary>
        /// The libvlc folder follows process bitness: IntPtr.Size of 4 selects win-x86, and
        /// anything else selects win-x64.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            //获取当前程序集的安装目录
            string loaderPath = Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName,
               "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64");
            //将安装目录告诉VlcHelper
            ConfigBase.VlcLibDirectory = new DirectoryInfo(loaderPath);

            // The first argument must be an integer process id, or int.Parse throws. The loop
            // polls every 500 ms until GetProcessById throws ArgumentException, meaning no process
            // with that id is running.
            if (e.Args.Length != 0)
            {
                int id = int.Parse(e.Args[0]);
                while (true)
                {
                    try
                    {
                        var p = Process.GetProcessById(id);
                        if (p != null) { System.Threading.Thread.Sleep(500); }
                    }
                    catch (ArgumentException )
                    {
                        break;
                    }
                }
            }
            // Ends every other process with the same name. It asks each to close its main window
            // first and kills it if that request cannot be sent.
            var ps = Process.GetProcesses().Where(p => p.ProcessName == Process.GetCurrentProcess().ProcessName).ToArray();
            if (ps.Length > 1)
            {
                foreach (var p in ps)
                {
                    if (p.Id != Process.GetCurrentProcess().Id)
                    {
                        if (!p.HasExited)
                        {
                            if (!p.CloseMainWindow())
                            {
                                p.Kill();
                            }
                        }
                    }
                }
            }

            try
            {
                System.Threading.Thread currentThread = System.Threading.Thread.CurrentThread;
                var cultureInfo = new CultureInfo("zh-CN");
                // MonthNames and AbbreviatedMonthNames need 13 entries, so the last is left empty.
                // With these patterns, a date formats as 2020-03-07 and a short time as 14:05.
                cultureInfo.DateTimeFormat = new DateTimeFormatInfo()
                {
                    MonthNames = new string[] { "一月", "二月", "三月", "四月", "五月", "六月", "七月", "八月", "九月", "十月", "十一月", "十二月", string.Empty },
                    AbbreviatedMonthNames = new string[] { "一月", "二月", "三月", "四月", "五月", "六月", "七月", "八月", "九月", "十月", "十一月", "十二月", string.Empty },
                    DayNames = new string[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" },
                    AbbreviatedDayNames = new string[] { "日", "一", "二", "三", "四", "五", "六" },
                    ShortestDayNames = new string[] { "日", "一", "二", "三", "四", "五", "六" },
                    LongDatePattern = "yyyy-MM-dd",
                    ShortDatePattern = "yyyy-MM-dd",
                    LongTimePattern = "HH:mm:ss",
                    ShortTimePattern = "HH:mm",
                };
                currentThread.CurrentCulture = cultureInfo;
                // Also stored as the process default culture, so worker threads, including the
                // tasks below, use the same formats.
                SetDefaultCulture(System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            catch (Exception ex)
            { LogHelper.Error(ex); }

            // Each step returns a bool and catches its own exceptions, so reading t.Result in the
            // next step does not throw. The continuations run off the UI thread.
            Task.Factory.StartNew(() =>
            {
                #region 获取服务器时间
                try
                {
                    var gsth = new GetServerTimeHandler();
                    var r = gsth.Get();
                    if (r != null && r.ResponseStatus == 1)
                    {
                        // Stores the server-minus-local offset in ticks. For example, a server
                        // time of 12:00:05 against a UtcNow of 12:00:00 gives 50,000,000 ticks,
                        // which is five seconds.
                        HttpRequestBase.TimeTicks = Convert.ToDateTime(JsonHelper.ToObject<List<string>>(r.Data.ToString())[0]).Ticks - DateTime.UtcNow.Ticks;
                        return true;
                    }
                }
                catch (Exception ex)
                { LogHelper.Error(ex); }
                #endregion
                return false;
            }).ContinueWith((t) =>
            {
                #region 检测应用程序回报服务器
                try
                {
                    // If the server time could not be read, version reporting is skipped and this
                    // step returns false.
                    if (t.Result)
                    {
                        var ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                        IniHelper ini = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                        // A non-empty SoftUrl in the ini file replaces the default API address
                        // before the request is built.
                        var softUrl = ini.ReadString("SysConfig", "SoftUrl", string.Empty);
                        if (!string.IsNullOrEmpty(softUrl))
                        {
                            ConfigBase.SoftApiAddress = softUrl;
                        }
                        // The last login name selects an ini section, and its UserId is read from
                        // there; both fall back to empty strings.
                        var loginName = ini.ReadString("最后登录人", "LastLoginUser", string.Empty);
                        var loginId = ini.ReadString(loginName, "UserId", string.Empty);
                        var h = new GetSoftInfoByIdHandler(ver.Revision.ToString(), loginId, 0);
                        var r = h.GetWithSign();
                        if (r != null && r.ResponseStatus == 1)
                        {
                            var si = JsonHelper.ToObject<SoftInfoModel>(r.Data.ToString());
                            ConfigBase.SoftConfigInfo = si;
                            // The comparison uses only the Revision part of the assembly version.
                            // For example, local revision 41 against server VersionNum 42 starts
                            // the updater.
                            if (si != null && si.NewVersion != null && ver.Revision < si.NewVersion.VersionNum)
                            {
                                var p = new Process();
                                // Quotes are stripped so the path can be wrapped in exactly one
                                // pair of quotes as a single argument.
                                var downloadPath = (si.NewVersion.DownloadPath ?? string.Empty).Replace("\"", string.Empty);
                                var psi = new ProcessStartInfo("AutoUpdate.exe", "\"" + downloadPath + "\"");
                                psi.UseShellExecute = false;
                                psi.CreateNoWindow = true;
                                p.StartInfo = psi;
                                p.Start();
                            }
                            // Success means the version request succeeded, whether or not an
                            // update was started.
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                { LogHelper.Error(ex); }
                #endregion
                return false;
            }).ContinueWith((t) =>
            {
                // Dispatcher.Invoke moves the window and resource work onto the UI thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    #region 登录窗口
                    // LoadLanguage clears all merged dictionaries, so it must run before
                    // LoadTheme, or the theme would be wiped out.
                    LoadLanguage();
                    LoadTheme();
                    if (t.Result)
                    {
                        // The runtime check happens only after both network steps succeeded. If
                        // the user dismisses the prompt without OK, no window is opened.
                        if (!CheckVCLib())
                        {
                            var rs = IxroVoMessageBox.Show(null, "系统缺少班级平台运行必需的组件，请先安装这些组件！", string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                            if (rs == IxroVoMessageBoxResult.OK)
                            {
                                InstallVCLib();
                            }
                        }
                        else
                        {
                            Views.LoginWindow wnd = new Views.LoginWindow();
                            wnd.Show();
                            wnd.Activate();
                        }
                    }
                    else
                    {
                        // Reads the InternetError text from the language dictionary that
                        // LoadLanguage just loaded.
                        IxroVoMessageBox.Show(null, Application.Current.Resources["InternetError"].ToString(), string.Empty, IxroVoMessageBoxButton.OK,IxroVoMessageBoxImage.Error);
                    }
                    // The base Startup handling runs here, after the whole async chain and on the
                    // UI thread, not when OnStartup returns.
                    base.OnStartup(e);
                    #endregion
                }));
            });
        }

        /// <summary>
        /// Releases the card device and, if it was initialized, the embedded browser runtime;
        /// logging is closed last.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            CardHelper.UnloadDevice();
            if (CefSharp.Cef.IsInitialized)
            {
                CefSharp.Cef.Shutdown();
            }
            LogHelper.Close();//结束时调用关闭静态文件引用。以免无法删除
            base.OnExit(e);
        }

        private void LoadLanguage()
        {
            ResourceDictionary langRd = null;
            try
            {
                // Removes every merged dictionary, including theme ones, before the language
                // dictionary is loaded.
                Application.Current.Resources.MergedDictionaries.Clear();
                IniHelper ini = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                // The language code from the ini file, defaulting to zh-CN, picks the
                // lang/<code>.xaml resource. A code with no matching resource fails, is logged,
                // and leaves the dictionaries empty.
                var lang = ini.ReadString("Language", "SelectedLanguage", "zh-CN");
                langRd = Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/lang/" + lang + ".xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                if (langRd != null)
                {
                    if (Application.Current.Resources.MergedDictionaries.Count > 0)
                    {
                        Application.Current.Resources.MergedDictionaries[0] = langRd;
                    }
                    else
                    {
                        Application.Current.Resources.MergedDictionaries.Add(langRd);
                    }
                }
            }
            catch (Exception ex)
            { LogHelper.Error(ex); }
        }

        /// <summary>
        /// Appends the style dictionaries in a fixed order; when keys repeat, WPF uses the one
        /// added last. Since all Adds share one try block, a failure skips every dictionary after
        /// it.
        /// </summary>
        private void LoadTheme()
        {
            try
            {
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Growing.AuthorwareCenter;component/lang/zh-CN.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/Colors.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ControlLibrary;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/IxroVoImageStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/BorderStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/CheckBoxStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/ButtonStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/ComboBoxStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/WindowStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/ScrollBarStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/ListBoxStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/TabControlStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/DataGridStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/DatePickerStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/IxroVo.ThemeLibrary;component/Themes/SliderStyles.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
            }
            catch (Exception ex)
            { LogHelper.Error(ex); }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs, together with whether the runtime is terminating; it cannot stop the
            // crash.
            LogHelper.Error(new Exception(string.Format("程序崩溃:{0}-----错误信息:{1}", e.IsTerminating, e.ExceptionObject.ToString())));
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogHelper.Error(e.Exception);
            // Marking the exception handled keeps the UI-thread exception from ending the
            // application.
            e.Handled = true;
        }
    }
}
