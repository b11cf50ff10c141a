/*
 * Builds the main shell of the WPF client. It fills a menu from the logged-in teacher's permission
 * list and swaps module views in and out of two content borders. It also shows a clock that ticks
 * every second, tracks file downloads through the Messenger, and handles close, minimise, help and
 * logout with restart. MainWindowLoadedCommand must run first, because it captures the window,
 * both borders, the timer and the ini helper that every other command uses. It then calls
 * LoadData, which fetches the account on a background task and chains the home statistics loads
 * after it. Menu commands go through LoadModule, which turns a permission name into a new user
 * control. List views that raise OpenSubWindow are routed to ShowSecondLevelModel, which hides the
 * first-level border and shows a detail view. ShowFirstLevelModule reverses that and drops the
 * detail view.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using SchoolPlat.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Input;
using Quabetor.HttpRequest.Models.Account;
using CefSharp;
using Quabetor.HttpRequest.Models.HomePage;
using Quabetor.Modules.SchoolDynamic.Views.Notice;
using Quabetor.Modules.SchoolDynamic.Views.Workbook;
using Quabetor.Modules.BaseInfoManage.Views.YearManage;
using Quabetor.Modules.BaseInfoManage.Views.ClassInfo;
using Quabetor.Modules.BaseInfoManage.Views.StudentInfo;
using Quabetor.Modules.BaseInfoManage.Views.TeacherInfo;
using Quabetor.Modules.Cookbook.Views;
using Quabetor.Modules.CoursewareLib.Views.Courseware;
using Quabetor.Modules.ResourceCenter.Views.Drawbook;
using Quabetor.Modules.ResourceCenter.Views.Music;
using Quabetor.Modules.StudentAttend.Views;
using Quabetor.Modules.Setting.Views;
using Quabetor.Modules.Setting.Views.Holiday;
using Quabetor.Modules.Setting.Views.Role;
using Quabetor.Modules.Setting.Views.SchoolInfo;
using Quabetor.Modules.SchoolDynamic.Views.ClassDynamic;
using Quabetor.Modules.SchoolDynamic.Views.SchoolNews;
using Quabetor.Modules.SchoolDynamic.Views.Questionnaire;
using Quabetor.Modules.TeacherAttend.Views;
using Quabetor.Modules.TeacherAttend.Views.EveryDayAttend;
using Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime;
using Quabetor.Modules.TeacherAttend.Views.AttendStatistics;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using Quabetor.Modules.TeachManage.Views.DutyItem;
using Quabetor.Modules.TeachManage.Views.TeachTheme;
using Quabetor.Modules.TeachManage.Views.TeachAppraise;
using Quabetor.Modules.TeachManage.Views.TeachPlan;

namespace SchoolPlat.ViewModels
{
    /// <summary>
    /// 主窗体ViewModel类
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        #region Fields
        
        /// <summary>
        /// Null until MainWindowLoadedCommand runs; after that it points at the user-info ini file,
        /// and both logout and the account load read and write per-account sections through it.
        /// </summary>
        private IniHelper iniHelper;
        /// <summary>
        /// Section name under which logout looks up and clears the AutoLogin flag; it stays empty
        /// when the ini has no such key, because empty is the default passed to ReadString.
        /// </summary>
        private string lastLoginUser = string.Empty;

        /// <summary>
        /// Window Object
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Second-level host: holds the detail control that a list view hands over through
        /// OpenSubWindow, and is visible only while bdContent is hidden.
        /// </summary>
        Border bdSecondLevel;
        /// <summary>
        /// First-level host for the home statistics view or the view of the chosen menu module; its
        /// child is replaced on every Home or menu click.
        /// </summary>
        Border bdContent;
        /// <summary>
        /// A System.Timers.Timer, so Elapsed fires on a thread-pool thread rather than the UI
        /// thread; it is created on load and stopped when the window closes.
        /// </summary>
        Timer timer;

        #endregion Fields

        #region Properties

        //当前时间
        DateTime currentTime = DateTime.Now;
        /// <summary>
        /// Set once a second from the timer's worker thread, not from the UI thread, so anything
        /// bound to it is refreshed through the change notification alone.
        /// </summary>
        public DateTime CurrentTime
        {
            get
            {
                return currentTime;
            }
            set
            {
                currentTime = value;
                RaisePropertyChanged("CurrentTime");
            }
        }

        //幼儿园名称
        private string schoolName;
        /// <summary>
        /// Stays null until GetTeacherAccountInfo succeeds and copies the school name from
        /// ConfigBase.
        /// </summary>
        public string SchoolName
        {
            get
            {
                return schoolName;
            }
            set
            {
                schoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }

        private ObservableCollection<LocalModuleModel> moduleList = new ObservableCollection<LocalModuleModel>();
        /// <summary>
        /// The setter raises no change notification; the list is always changed in place with Clear
        /// and Add, so bound menus follow the collection's own events.
        /// </summary>
        public ObservableCollection<LocalModuleModel> ModuleList
        {
            get { return moduleList; }
            set { moduleList = value; }
        }

        private LocalModuleModel selectedModule;
        /// <summary>
        /// Set by OpenItemCommand to the clicked menu item and set back to null by HomeCommand.
        /// </summary>
        public LocalModuleModel SelectedModule
        {
            get
            {
                return selectedModule;
            }
            set
            {
                selectedModule = value;
                RaisePropertyChanged("SelectedModule");
            }
        }

        /// <summary>
        /// Latest download view model received through the Messenger; it is kept so that closing
        /// the window can stop a download that is still running.
        /// </summary>
        private UCFileDownloadViewModel ucFileDownloadVM;

        //文件下载
        private Visibility fileVisibility = System.Windows.Visibility.Hidden;
        /// <summary>
        /// Follows the IsDownloading flag of the most recent download message: Visible while
        /// downloading, Hidden otherwise.
        /// </summary>
        public Visibility FileVisibility
        {
            get
            {
                return fileVisibility;
            }
            set
            {
                fileVisibility = value;
                RaisePropertyChanged("FileVisibility");
            }
        }

        /// <summary>
        /// The initializer runs at construction, so Application.Current.Resources must already hold
        /// the NoLogin key; the text is replaced by the teacher's name once the account loads.
        /// </summary>
        private string userName = Application.Current.Resources["NoLogin"].ToString();
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Head photo value from the account; it is also written to the ini under the account's
        /// section.
        /// </summary>
        private string userPhoto;
        public string UserPhoto
        {
            get
            {
                return userPhoto;
            }
            set
            {
                userPhoto = value;
                RaisePropertyChanged("UserPhoto");
            }
        }

        //角色
        private string roleName = string.Empty;
        /// <summary>
        /// Role name copied from the account after a successful load; empty until then.
        /// </summary>
        public string RoleName
        {
            get
            {
                return roleName;
            }
            set
            {
                roleName = value;
                RaisePropertyChanged("RoleName");
            }
        }

        //部门
        private string departmentName;
        /// <summary>
        /// Department name copied from the account after a successful load; null until then.
        /// </summary>
        public string DepartmentName
        {
            get
            {
                return departmentName;
            }
            set
            {
                departmentName = value;
                RaisePropertyChanged("DepartmentName");
            }
        }

        //软件版本
        private string softVersion;
        public string SoftVersion
        {
            get
            {
                return softVersion;
            }
            set
            {
                softVersion = value;
                RaisePropertyChanged("SoftVersion");
            }
        }

        //年份(版权)
        private int currentYear = DateTime.Now.Year;
        public int CurrentYear
        {
            get
            {
                return currentYear;
            }
            set
            {
                currentYear = value;
                RaisePropertyChanged("CurrentYear");
            }
        }

        private bool isHomeEnable;
        /// <summary>
        /// False while the home page is shown and true once any first-level module view is shown.
        /// </summary>
        public bool IsHomeEnable
        {
            get
            {
                return isHomeEnable;
            }
            set
            {
                isHomeEnable = value;
                RaisePropertyChanged("IsHomeEnable");
            }
        }

        private bool isSubModuleEnable;
        /// <summary>
        /// True only while a second-level view sits in bdSecondLevel; ShowSecondLevelModel and
        /// ShowFirstLevelModule toggle it.
        /// </summary>
        public bool IsSubModuleEnable
        {
            get
            {
                return isSubModuleEnable;
            }
            set
            {
                isSubModuleEnable = value;
                RaisePropertyChanged("IsSubModuleEnable");
            }
        }

        private string thirdLevelModuleName;
        /// <summary>
        /// Title passed with OpenSubWindow for the open detail view; it is emptied whenever the
        /// shell returns to the first level or home.
        /// </summary>
        public string ThirdLevelModuleName
        {
            get
            {
                return thirdLevelModuleName;
            }
            set
            {
                thirdLevelModuleName = value;
                RaisePropertyChanged("ThirdLevelModuleName");
            }
        }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// MainWindowViewModel Constructor
        /// </summary>
        public MainWindowViewModel()
        {
            //文件下载
            Messenger.Default.Register<UCFileDownloadViewModel>(this, (m) =>
            {
                // Every broadcast of a download view model replaces the stored reference and
                // toggles the indicator; the registration holds until the window's Closed handler
                // unregisters this instance.
                this.ucFileDownloadVM = m;
                if (m.IsDownloading)
                {
                    this.FileVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.FileVisibility = System.Windows.Visibility.Hidden;
                }
            });
        }

        #endregion

        #region BindingCommand

        /// <summary>
        /// Expects the MainWindow itself as the command parameter. A new RelayCommand is built on
        /// each get. This command sets up the fields that every other command and method depends
        /// on.
        /// </summary>
        public ICommand MainWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    mainWindow = x as MainWindow;
                    // On close, a running download is stopped, the Messenger registration is
                    // removed so that no further download messages arrive, and the clock timer is
                    // stopped.
                    mainWindow.Closed += (sender, e) =>
                    {
                        if (this.ucFileDownloadVM != null && this.ucFileDownloadVM.IsDownloading)
                        {
                            this.ucFileDownloadVM.StopDownload();
                        }

                        Messenger.Default.Unregister(this);
                        this.timer.Stop();
                    };
                    mainWindow.WindowState = WindowState.Maximized;                    
                    // Both borders are looked up by name; a missing element or an element of
                    // another type leaves the field null.
                    bdSecondLevel = mainWindow.FindName("bdSecondLevel") as Border;
                    bdContent = mainWindow.FindName("bdContent") as Border;

                    //实时更新时间
                    timer = new Timer(1000);
                    // Each tick pushes the current time to CurrentTime, giving a clock that is
                    // accurate to about one second.
                    timer.Elapsed += (sender, e) =>
                    {
                        CurrentTime = DateTime.Now;
                    };
                    timer.Start();

                    iniHelper = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                    // Reads the last login account from the user-info ini; logout later uses this
                    // value as the section holding that account's AutoLogin flag.
                    lastLoginUser = iniHelper.ReadString("最后登录人", "LastLoginUser", string.Empty);

                    Version appVer = Assembly.GetExecutingAssembly().GetName().Version;
                    this.SoftVersion = appVer.ToString();

                    this.CurrentYear = DateTime.Now.Year;

                    // Cef.Initialize may run only once per process, so it is guarded by
                    // IsInitialized; the settings force the zh-CN locale and switch GPU use off
                    // for the embedded browser.
                    if (!Cef.IsInitialized)
                    {
                        var settings = new CefSettings()
                        {
                            Locale = "zh-CN",
                            CefCommandLineArgs =
                            {
                                {"disable-gpu", "1"}
                            }
                        };
                        Cef.Initialize(settings, true, false);
                    }

                    // Runs last because it needs mainWindow, the home statistics control and
                    // iniHelper, all of which were set up above.
                    LoadData();
                });
            }
        }

        /// <summary>
        /// Asks for confirmation with OK and Cancel, and only OK closes the window, which in turn
        /// runs the Closed handler registered on load.
        /// </summary>
        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (IxroVoMessageBox.Show(mainWindow, Application.Current.Resources["IsExitGrowing"].ToString() + "？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        mainWindow.Close();
                    }           
                });
            }
        }

        /// <summary>
        /// Minimises the window; like the other window commands, it needs mainWindow to be set by
        /// the loaded command first.
        /// </summary>
        public ICommand BtnMinWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    mainWindow.WindowState = WindowState.Minimized;
                });
            }
        }

        /// <summary>
        /// Toggles between maximised and normal through SwitchWindowState.
        /// </summary>
        public ICommand BtnMaxWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SwitchWindowState();
                });
            }
        }

        /// <summary>
        /// Opens the help window without blocking and owned by the main window; when it closes,
        /// focus is handed back to the main window.
        /// </summary>
        public ICommand BtnHelpCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var windowOpen = new HelpWindow();
                    windowOpen.Closed += (sender, e) =>
                    {
                        mainWindow.Activate();
                    };

                    windowOpen.Owner = mainWindow;
                    windowOpen.Show();
                });
            }
        }

        #region 退出
        /// <summary>
        /// After confirmation, clears the account's automatic login, shuts the application down and
        /// starts a fresh copy of the executable, so the user comes back to login instead of being
        /// signed in again.
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (IxroVoMessageBox.Show(mainWindow, Application.Current.Resources["IsLogout"].ToString() + "？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        // The flag is stored as text, and a missing key yields "False";
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws on other text.
                        bool autoLogin = Convert.ToBoolean(iniHelper.ReadString(lastLoginUser, "AutoLogin", "False"));

                        if (autoLogin) //取消自动登录
                        {
                            autoLogin = false;
                            iniHelper.WriteString(lastLoginUser, "AutoLogin", autoLogin.ToString()); //更新本地配置文件
                        }

                        // Shutdown does not end this handler, so the lines after it still run and
                        // start the new process.
                        Application.Current.Shutdown();

                        // MainModule.FileName is already a full path, so Path.Combine returns it
                        // unchanged and the current directory has no effect.
                        string exePath = System.IO.Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule.FileName);
                        // The current process id is passed to the new instance as its only
                        // argument.
                        string arg = Process.GetCurrentProcess().Id.ToString();
                        Process.Start(exePath, arg);
                    }
                });
            }
        }
        #endregion

        #region 首页

        /// <summary>
        /// A parameter of 2 means the call did not come from the home toggle itself, so the toggle
        /// is checked here; any other value, including null, which converts to 0, leaves it
        /// unchanged.
        /// </summary>
        public ICommand HomeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    if (Convert.ToInt32(x) == 2)
                    {
                        mainWindow.btnHome.IsChecked = true;                        
                    }

                    // Called before every view swap, both here and in LoadModule.
                    ConfigBase.ResetCancellationTokenSource();

                    // A new home statistics control is built on each visit and replaces whatever
                    // module view bdContent held before.
                    UCHomeStatistics view = new UCHomeStatistics();
                    bdContent.Child = view;                    

                    this.bdContent.Visibility = System.Windows.Visibility.Visible;
                    this.bdSecondLevel.Visibility = System.Windows.Visibility.Hidden;                   
                    // Resets the navigation state: no module is selected, the home button is
                    // disabled, and the sub-module header is cleared.
                    SelectedModule = null;
                    IsHomeEnable = false;
                    ThirdLevelModuleName = string.Empty;
                    IsSubModuleEnable = false;
                });
            }
        }
        #endregion

        #region btnSubModule

        /// <summary>
        /// Back button of the second-level header: drops the detail view and shows the module list
        /// again.
        /// </summary>
        public ICommand SubModuleCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ShowFirstLevelModule();
                });
            }
        }

        #endregion

        #region  菜单
        /// <summary>
        /// Selects the clicked menu item, leaves any second-level view, and puts a new view for it
        /// into bdContent. LoadModule returns null for an unknown name or a view that failed to
        /// build, which leaves bdContent empty.
        /// </summary>
        public ICommand OpenItemCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = x as LocalModuleModel;                    
                    this.SelectedModule = model;
                    this.ShowFirstLevelModule();                    
                    bdContent.Child = (UserControl)LoadModule(model.ModuleName);                    
                });
            }
        }

        /// <summary>
        /// Accordion behaviour: when an item has just been expanded, every other expanded item is
        /// collapsed. A collapse needs nothing else, so it is ignored.
        /// </summary>
        public ICommand ExpandedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = x as LocalModuleModel;
                    if (model.IsExpander)
                    {
                        // ToList takes a snapshot, so the IsExpander changes made by ForEach
                        // cannot disturb the enumeration of the bound collection.
                        this.ModuleList.ToList().FindAll(t => t.IsExpander && !t.Equals(model)).ForEach(m => m.IsExpander = false);                        
                        // Forces a layout pass so the collapsed sections give up their space at
                        // once.
                        mainWindow.UpdateLayout();
                    }
                });
            }
        }
        #endregion

        #endregion

        #region IniMethods

        /// <summary>
        /// 切换窗口状态
        /// </summary>
        private void SwitchWindowState()
        {
            // Maximized becomes Normal; Normal and Minimized both become Maximized.
            if (mainWindow.WindowState == WindowState.Maximized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }
            else
            {
                mainWindow.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Maps a permission name from the account's menu to a new instance of its view, and
        /// returns null for names not listed here. List views that have detail pages get
        /// OpenSubWindow wired to ShowSecondLevelModel, and two of them also return to the first
        /// level through CloseSubWindow.
        /// </summary>
        UserControl LoadModule(string title)
        {
            ConfigBase.ResetCancellationTokenSource();

            UserControl view = null;
            // Matching is exact and case-sensitive on the permission name that
            // GetTeacherAccountInfo stored in ModuleName.
            switch (title)
            {
                #region 基础信息管理相关

                case "通知动态":
                    view = new UCNoticeList();
                    break;

                case "作品集":
                    {
                        // A new instance is built per open, so an event subscription is tied to
                        // that view alone and goes away with it.
                        var view_temp = new UCWorkbookList();
                        view_temp.OpenSubWindow += new UCWorkbookList.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "学年管理":
                    view = new UCYearList();
                    break;

                case "班级管理":
                    view = new UCClassList();
                    break;

                case "幼儿管理":
                    {
                        var view_temp = new UCStudentList();
                        view_temp.OpenSubWindow += new UCStudentList.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "教师管理":
                    {
                        var view_temp = new UCTeacherList();
                        view_temp.OpenSubWindow += new UCTeacherList.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "食谱管理":
                    view = new UCCookbookManage(); 
                    break;

                case "食物管理":
                    view = new UCFoodManage();
                    break;

                #endregion

                #region 课件资源库

                case "幼儿园课件库":
                    {
                        var view_temp = new UCSchoolCoursewareList();
                        view_temp.OpenSubWindow += new UCSchoolCoursewareList.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                #endregion

                #region 资源中心

                case "绘本管理":
                    {
                        var view_temp = new UCDrawbookList();
                        view_temp.OpenSubWindow += new UCDrawbookList.OpenSubWindowHandler(ShowSecondLevelModel);
                        // When the detail view asks to close, the shell returns to the list, which
                        // removes the detail control from bdSecondLevel.
                        view_temp.CloseSubWindow += (sender) => { ShowFirstLevelModule(); };
                        view = view_temp;
                        break;
                    }

                case "音乐管理":
                    view = new UCMusicList();
                    break;

                #endregion

                #region 幼儿出勤管理

                case "幼儿考勤统计":
                    {
                        var view_temp = new UCClassStatistics();
                        view_temp.OpenSubWindow += new UCClassStatistics.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "接送卡管理":
                    view = new UCCardList();
                    break;

                #endregion

                #region 系统设置

                case "个人信息":
                    view = new UCPersonalInfo();
                    break;

                case "幼儿园信息":
                    view = new UCSchoolInfo();
                    break;

                case "角色管理":
                    view = new UCRoleModule();
                    break;

                #endregion

                #region 教师考勤管理


                case "教师发卡":
                    view = new UCTeacherCardList();
                    break;

                case "每日考勤":
                    view = new UCEveryDayAttend();
                    break;

                case "排班管理":
                    view = new UCArrangeWorkTime();
                    break;

                case "考勤统计":
                    {
                        var view_temp = new UCTeacherAttendanceStatistics();
                        view_temp.OpenSubWindow += new UCTeacherAttendanceStatistics.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "假日设定":
                    view = new UCHolidayList();
                    break;

                case "考勤设置":
                    {
                        var view_temp = new UCAttendSetting();
                        view_temp.OpenSubWindow += new UCAttendSetting.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }
                #endregion

                #region 校园动态
                case "班级动态":
                    // This view and the two others wrapped the same way are built inside try
                    // blocks. A BadImageFormatException or FileNotFoundException while
                    // constructing them starts the runtime installer flow, and any other exception
                    // is logged; in every failing case view stays null.
                    try
                    {
                        view = new UCClassDynamic();
                    }
                    catch (BadImageFormatException) //未安装VC运行库
                    {
                        this.InstallVCLib();
                    }
                    catch (FileNotFoundException)
                    {
                        this.InstallVCLib();                        
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                    
                    break;
                #endregion

                #region 教学管理
                case "活动主题":
                    {
                        var view_temp = new UCThemeList();
                        view_temp.OpenSubWindow += new UCThemeList.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "评价体系":
                    view = new UCEvaluationList();
                    break;

                case "周计划":
                    {
                        var view_temp = new UCPlanList();
                        view_temp.OpenSubWindow += new UCPlanList.OpenSubWindowHandler(ShowSecondLevelModel);
                        view_temp.CloseSubWindow += (sender) => { ShowFirstLevelModule(); };
                        view = view_temp;
                        break;
                    }

                case "评价统计":
                    {
                        var view_temp = new UCAppraiseStatistics();
                        view_temp.OpenSubWindow += new UCAppraiseStatistics.OpenSubWindowHandler(ShowSecondLevelModel);
                        view = view_temp;
                        break;
                    }

                case "活动统计":
                    view = new UCActivityStatistics();
                    break;

                case "值日项管理":
                    view = new UCDutyItems();
                    break;
                #endregion

                #region 系统设置

                case "园内资讯":
                    // Same guarded construction as the class dynamic view: missing-runtime errors
                    // go to InstallVCLib, and other errors are logged and leave null.
                    try
                    {
                        view = new UCSchoolNews();
                    }
                    catch (BadImageFormatException) //未安装VC运行库
                    {
                        this.InstallVCLib();
                    }
                    catch (FileNotFoundException)
                    {
                        this.InstallVCLib();

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                    
                    break;

                case "调查问卷":
                    // Same guarded construction again; whatever the failure, the caller receives
                    // null and bdContent is left empty.
                    try
                    {
                        view = new UCQuestionnaire();
                    }
                    catch (BadImageFormatException) //未安装VC运行库
                    {
                        this.InstallVCLib();
                    }
                    catch (FileNotFoundException)
                    {
                        this.InstallVCLib();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }                    
                    break;

                case "使用统计":
                    view = new UCUseStatistics();
                    break;
                    #endregion
            }

            return view;
        }

        /// <summary>
        /// Tells the user a component is missing and runs the bundled x86 runtime installer. It
        /// then closes the main window, blocks the calling thread until the installer exits, and
        /// restarts the application with the current process id as argument, the same way logout
        /// does.
        /// </summary>
        void InstallVCLib()
        {
            IxroVoMessageBox.Show(mainWindow, "缺少系统运行相关的组件，请先安装此组件");

            // Resolved against the application base directory: a base of C:\App\ gives
            // C:\App\vc++\vcredist_x86.exe.
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vc++", "vcredist_x86.exe");
            Process process = Process.Start(path);

            // Closing the window here runs its Closed handler before the wait, which stops
            // downloads, the timer and Messenger traffic.
            mainWindow.Close();

            process.WaitForExit();

            Application.Current.Shutdown(); //退出程序

            // As in logout, MainModule.FileName is a full path, so the combine yields the
            // executable path itself.
            var filePath = System.IO.Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule.FileName);
            var processID = Process.GetCurrentProcess().Id.ToString();
            Process.Start(filePath, processID);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        void LoadData()
        {
            // Works with the home statistics control declared in the window, not one created by
            // HomeCommand, and marks its view model as loaded before any data is requested.
            UCHomeStatisticsViewModel homeVM = mainWindow.ucHomeStatistics.DataContext as UCHomeStatisticsViewModel;
            homeVM.IsLoaded = true;

            // The account request runs first on a background task, and each statistics load runs
            // only after the one before it has finished. All steps but the last share the
            // cancellation token; once it is cancelled, the remaining token-bound steps are
            // skipped. The final step has no token, so the progress bar is hidden however the
            // chain ends.
            Task.Factory.StartNew(() => GetTeacherAccountInfo(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => //按顺序异步执行
                    {
                        homeVM.LoadTotalNum();
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                    {
                        homeVM.LoadStudentAttendStatistics(null, null);
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                    {
                        homeVM.GetClassStatistics(null, null);
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                    {
                        homeVM.LoadClassRanking();
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                    {
                        homeVM.LoadTeacherRanking();
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                    {
                        homeVM.LoadParentRanking();
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                    {
                        // The continuations run on pool threads, so hiding the progress bar has to
                        // be marshalled to the window's dispatcher.
                        mainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            mainWindow.ucHomeStatistics.ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        }));
                    });
        }

        /// <summary>
        /// 获取教师账号信息
        /// </summary>
        void GetTeacherAccountInfo()
        {
            // Runs on the background task from LoadData and makes a blocking request for the
            // current user's account.
            GetTeacherAccountInfoHandler handler = new GetTeacherAccountInfoHandler(ConfigBase.UserId, Quabetor.HttpRequest.Handlers.HttpRequestBase.APPID);
            var result = handler.GetWithJWT();

            // Dispatcher.Invoke is synchronous, so ConfigBase is fully filled before this method
            // returns and the next continuation in LoadData starts its statistics calls.
            mainWindow.Dispatcher.Invoke(new Action(() =>
            {
                // A null result shows nothing and changes no state; the shell keeps its defaults,
                // such as the NoLogin user name.
                if (result != null)
                {
                    // A status of 1 counts as success; any other value shows the server's error
                    // message and leaves ConfigBase and the menu untouched.
                    if (result.ResponseStatus == 1)
                    {
                        // The payload in Data is turned back into text and parsed as an
                        // AccountModel.
                        var model = JsonHelper.ToObject<AccountModel>(result.Data.ToString());

                        //基本信息
                        ConfigBase.UserName = model.TeacherName;
                        ConfigBase.SchoolId = model.SchoolId;
                        ConfigBase.SchoolName = model.SchoolName;
                        ConfigBase.SchoolLogo = model.SchoolLogo;
                        ConfigBase.UserPhoto = model.HeadPhoto;
                        // A numeric flag: 0 maps to false and any other value to true.
                        ConfigBase.IsSuperAdmin = model.IsSuperAdmin == 0 ? false : true;
                        ConfigBase.RoleId = model.RoleId;
                        ConfigBase.RoleName = model.RoleName;
                        ConfigBase.CurrentYearId = model.CurrentYearId;
                        ConfigBase.CurrentYearName = model.CurrentYearName;
                        ConfigBase.CurrentYearStartDate = model.CurrentYearStartDate;
                        ConfigBase.CurrentYearEndDate = model.CurrentYearEndDate;
                        ConfigBase.DepartmentId = model.DepartmentId;
                        ConfigBase.DepartmentName = model.DepartmentName;

                        ConfigBase.ClassDynamicUrl = model.ClassDynamicUrl;
                        ConfigBase.SchoolNewUrl = model.SchoolNewUrl;
                        ConfigBase.QuestionnaireUrl = model.QuestionnaireUrl;
                        ConfigBase.QuabetorEditorUrl = model.QuabetorEditorUrl;

                        ConfigBase.TeachRoleType = model.TeachRoleType;
                        ConfigBase.ManageGradeLevels = model.ManageGradeLevels;
                        ConfigBase.CurrentSemesterEndDate = model.CurrentSemesterEndDate;
                        ConfigBase.CurrentSemesterId = model.CurrentSemesterId;
                        ConfigBase.CurrentSemesterName = model.CurrentSemesterName;
                        ConfigBase.CurrentSemesterStartDate = model.CurrentSemesterStartDate;
                        ConfigBase.UseIdentityCard = model.UseIdentityCard;
                        
                        LogHelper.Open();

                        // The bound header properties are copied from ConfigBase only after it has
                        // been filled, so both show the same values.
                        this.SchoolName = ConfigBase.SchoolName;
                        this.UserName = ConfigBase.UserName;
                        this.UserPhoto = ConfigBase.UserPhoto;
                        this.RoleName = ConfigBase.RoleName;
                        this.DepartmentName = ConfigBase.DepartmentName;

                        // Caches the teacher name and photo under the account's section of the ini
                        // file.
                        iniHelper.WriteString(ConfigBase.UserAccount, "TeacherName", ConfigBase.UserName);
                        iniHelper.WriteString(ConfigBase.UserAccount, "TeacherPhoto", ConfigBase.UserPhoto); 


                        // The menu is rebuilt only when the list has entries; an empty or missing
                        // list keeps the menu that was shown before.
                        if (model.PermissionList != null && model.PermissionList.Count > 0)
                        {
                            // this.moduleList is the bound field; the local variable declared
                            // next, with the same name, holds only the top-level permissions.
                            this.moduleList.Clear();                            
                            // A permission with a null, empty or whitespace ParentId is a
                            // top-level menu entry; entries are sorted by PermissionNum in
                            // ascending order.
                            var moduleList = model.PermissionList.Where(p => string.IsNullOrWhiteSpace(p.ParentId)).OrderBy(p => p.PermissionNum);

                            foreach (var item in moduleList)
                            {
                                LocalModuleModel itemModel = new LocalModuleModel();
                                itemModel.ModuleId = item.Id;
                                itemModel.ModuleName = item.PermissionName;
                                itemModel.ModuleNum = item.PermissionNum;
                                itemModel.ModuleTitle = item.PermissionTitle;
                                // The icon is picked by number from the theme library. For
                                // example, PermissionNum 3 loads
                                // "/IxroVo.ThemeLibrary;component/Images/v1/3.png".
                                itemModel.ModuleIcon = new BitmapImage(new Uri(@"/IxroVo.ThemeLibrary;component/Images/v1/" + item.PermissionNum + ".png", UriKind.RelativeOrAbsolute));
                                // Every top-level entry starts collapsed; ExpandedCommand then
                                // keeps at most one of them open at a time.
                                itemModel.IsExpander = false;                                
                                List<LocalModuleModel> subModuleList = new List<LocalModuleModel>();
                                // Only direct children of a top-level entry become sub-items, also
                                // sorted by PermissionNum, so a permission whose parent is itself
                                // a child never appears in the menu.
                                foreach (var subItem in model.PermissionList.Where(p => p.ParentId == item.Id).OrderBy(p => p.PermissionNum))
                                {
                                    LocalModuleModel subItemModel = new LocalModuleModel();
                                    subItemModel.ModuleId = subItem.Id;
                                    subItemModel.ModuleTitle = subItem.PermissionTitle;
                                    subItemModel.ModuleName = subItem.PermissionName;
                                    itemModel.ModuleNum = item.PermissionNum;
                                    // Each sub-item points back to its top-level entry.
                                    subItemModel.ParentModule = itemModel;
                                    subModuleList.Add(subItemModel);
                                }
                                itemModel.SubModuleList = subModuleList;

                                // Adding to the bound collection one entry at a time updates the
                                // menu as it is built.
                                this.moduleList.Add(itemModel);
                            }
                        }
                    }
                    else
                    {
                        // Shows the server's error text with the main window as owner.
                        IxroVoMessageBox.Show(mainWindow, result.ErrorMessage);
                    }
                }
            }));
        }        

        /// <summary>
        /// 显示一级Header
        /// </summary>
        void ShowFirstLevelModule()
        {
            // Makes the first-level border visible again and turns off the sub-module header.
            // bdContent.Child is not touched, so the list view comes back with the state it had.
            this.IsHomeEnable = true;

            this.bdContent.Visibility = System.Windows.Visibility.Visible;
            this.bdSecondLevel.Visibility = System.Windows.Visibility.Hidden;            
            this.ThirdLevelModuleName = string.Empty;
            this.IsSubModuleEnable = false;

            //清除子模块
            bdSecondLevel.Child = null;
        }

        /// <summary>
        /// 显示二级Header
        /// </summary>
        /// <param name="sender"></param>
        void ShowSecondLevelModel(object sender, string e)
        {
            // Matches the OpenSubWindowHandler shape of the list views: sender is the detail
            // control to show and e its title. The cast throws if sender is not a UserControl.
            this.ThirdLevelModuleName = e;
            bdSecondLevel.Child = (UserControl)sender;
            this.IsSubModuleEnable = true;            

            // bdContent is only hidden, not cleared, so ShowFirstLevelModule can bring the same
            // list view back.
            this.bdContent.Visibility = System.Windows.Visibility.Hidden;
            this.bdSecondLevel.Visibility = System.Windows.Visibility.Visible;           
        }

        #endregion

    }

}
