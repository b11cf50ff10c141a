/*
 * Drives a weekly teaching-plan screen. It lists a school's weeks by year and picks a plan source,
 * grade and class. It loads the chosen week's theme, goals and morning and afternoon activity
 * types, edits them through server handlers, moves activities between day cells by drag and drop,
 * and exports the week as a landscape Word table. The loaded command stores the view and starts
 * Init, which chains blocking HTTP loads on background tasks and hands collection changes to the
 * view's Dispatcher. The selected week, source, grade and class fields feed every query, so they
 * must be set before the loads that read them.
 */
using CefSharp;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.HttpRequest.Models.TeachPlan;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.ActivityPlan;
using Quabetor.Modules.TeachManage.Views.TeachPlan;
using Quabetor.Modules.TeachManage.Views.TeachTheme;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NPOI.XWPF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachPlan
{
    /// <summary>
    /// 教学计划ViewModel
    /// </summary>
    public class UCPlanListViewModel : ViewModelBase, IDropTarget
    {
        #region 字段
        /// <summary>
        /// 教学计划用户控件
        /// </summary>
        private UCPlanList ucPlanList = null;

        private readonly string[] chineseWeeks = new string[] { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };
        /// <summary>
        /// Holds the last detail or selector window opened by a command. The handlers of those
        /// commands close the window through this field, not through a local reference, so each new
        /// window replaces the one the field pointed to.
        /// </summary>
        private TemplateWindow templateWindow = null;
        /// <summary>
        /// Found by name in the loaded command. Background loads make it visible before they start
        /// and collapse it in their last continuation, through the view's Dispatcher when they are
        /// off the UI thread.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;

        /// <summary>
        /// Starts false, so the first ChangeLayout call takes the branch that shows the week list
        /// and sets it true. The next call animates the list away and shows the plan.
        /// </summary>
        private Boolean isWeekShow = false;

        /// <summary>
        /// Every week of the school as the server returns it, in server order. Previous and next
        /// week step through this list, while WeekList holds only the weeks that touch
        /// selectedYear. It stays null until LoadWeekList parses a successful response.
        /// </summary>
        private List<TeachWeekListModel> allWeekList = null;

        /// <summary>
        /// Created by the ClassList getter. LoadClassList clears and refills this field directly,
        /// and does so on the UI thread.
        /// </summary>
        private ObservableCollection<DicModel> classList = null;

        /// <summary>
        /// Replaced by the first entry on each class load. It is read by SetSourceType, by
        /// LoadWeekInfo for the grade and class arguments, and by VerifyWeekCommand for the class
        /// id.
        /// </summary>
        private DicModel selectedClass = null;

        /// <summary>
        /// Backing store for the visible week list. It is rebuilt from allWeekList by LoadWeekList
        /// and by the year and layout commands, with the same start-or-end-year filter each time.
        /// </summary>
        private ObservableCollection<TeachWeekListModel> weekList = null;

        /// <summary>
        /// Sets the date range of the week-info query, the YearId of the class query, the export's
        /// title and date row, and the week name and semester that AddWeek sends.
        /// </summary>
        private TeachWeekListModel selectedWeek = null;

        private ObservableCollection<DicModel> gradeList = null;

        /// <summary>
        /// Its Tag goes to the type and theme pickers. Its Id goes to the class query, the
        /// grade-default week query, new activities, AddWeek and plan reuse.
        /// </summary>
        private DicModel selectedGrade = null;

        /// <summary>
        /// Filled by LoadSourceList. Its first entry becomes the selected source.
        /// </summary>
        private ObservableCollection<DicModel> sourceList = null;

        /// <summary>
        /// Its Tag decides whether the class picker is shown and which SourceType applies. Both its
        /// Id and its Tag are sent with the week-info query.
        /// </summary>
        private DicModel selectedSource = null;

        /// <summary>
        /// Display text of the week's range. LoadWeekInfo builds it from the dates the server
        /// returns, not from selectedWeek.
        /// </summary>
        private String planTime = null;

        /// <summary>
        /// The displayed theme name. When it is null or empty, the export leaves out the theme row.
        /// </summary>
        private String themeName = null;

        /// <summary>
        /// Goals of the displayed week, in server order. AddGoalCommand derives the next OrderNum
        /// from the largest value held here.
        /// </summary>
        private ObservableCollection<GoalModel> goalList = null;

        /// <summary>
        /// Types with TimePeriod 0. Each carries per-day buckets built by SetDayPlan, which both
        /// the grid cells and the export read.
        /// </summary>
        private ObservableCollection<ActivityTypeModel> morningTypeList = null;

        /// <summary>
        /// Types with TimePeriod 1. They are handled like the morning list but exported under the
        /// afternoon label.
        /// </summary>
        private ObservableCollection<ActivityTypeModel> afternoonTypeList = null;

        /// <summary>
        /// Both flags start true and are recomputed whenever SelectedWeek is set, from the week's
        /// position in allWeekList.
        /// </summary>
        private Boolean canPreviousWeek = true;

        private Boolean canNextWeek = true;

        /// <summary>
        /// The week currently shown. Commands read its Id, dates, Status, ThemeId and
        /// GradeClassWeekStatus, and several commands change Status or ThemeId in place after a
        /// successful call. It is null until the first successful LoadWeekInfo.
        /// </summary>
        private TeachWeekInfoModel weekInfo = null;
        /// <summary>
        /// 当前年
        /// </summary>
        private Int32 selectedYear = DateTime.Now.Year;
        /// <summary>
        /// 是否可往前一年
        /// </summary>
        private Boolean canPreviousYear = true;
        /// <summary>
        /// 是否可往后一年
        /// </summary>
        private Boolean canNextYear = true;

        /// <summary>
        /// Starts at 1 and is recomputed by SetSourceType whenever the source, grade or class
        /// changes. LoadWeekInfo uses it to pick the verify and reuse buttons, and the edit
        /// commands combine it with Status to decide whether AddWeek runs first.
        /// </summary>
        private Int32 sourceType = 1;
        #endregion
        #region 属性
        /// <summary>
        /// 班级列表
        /// </summary>
        public ObservableCollection<DicModel> ClassList
        {
            // Created lazily, so bindings and code never see a null collection. The same instance
            // is kept afterwards, so bound views receive Clear and Add as collection change
            // notifications.
            get
            {
                if (classList == null)
                {
                    classList = new ObservableCollection<DicModel>();
                }
                return classList;
            }
        }
        /// <summary>
        /// 选中的班级
        /// </summary>
        public DicModel SelectedClass
        {
            get { return selectedClass; }
            // Only stores and notifies. Reloading after a selection change is done by the commands
            // that set the value, not here.
            set { selectedClass = value; RaisePropertyChanged("SelectedClass"); }
        }
        /// <summary>
        /// 周计划列表
        /// </summary>
        public ObservableCollection<TeachWeekListModel> WeekList
        {
            get
            {
                if (weekList == null)
                {
                    weekList = new ObservableCollection<TeachWeekListModel>();
                }
                return weekList;
            }
        }
        /// <summary>
        /// 选中的周计划
        /// </summary>
        public TeachWeekListModel SelectedWeek
        {
            get { return selectedWeek; }
            set
            {
                // The value is stored and announced before the navigation flags are worked out, so
                // bindings see the new week whatever the size of allWeekList.
                selectedWeek = value;
                RaisePropertyChanged("SelectedWeek");
                // allWeekList must be loaded before this setter runs; with one week or none both
                // navigation buttons are disabled.
                if (allWeekList.Count > 1)
                {
                    // IndexOf returns -1 for a week not in allWeekList, which falls into the
                    // middle branch and enables both directions.
                    Int32 currentIndex = allWeekList.IndexOf(selectedWeek);

                    // Example with five weeks in allWeekList: index 0 disables previous, index 4
                    // disables next, and index 2 enables both.
                    if (currentIndex == 0)//当前是第一项
                    {
                        CanPreviousWeek = false;
                        CanNextWeek = true;
                        return;
                    }
                    else if (currentIndex == (allWeekList.Count - 1))//当前是最后一项
                    {
                        CanNextWeek = false;
                        CanPreviousWeek = true;
                        return;
                    }
                    else
                    {
                        CanPreviousWeek = true;
                        CanNextWeek = true;
                        return;
                    }
                }
                else
                {
                    CanPreviousWeek = false;
                    CanNextWeek = false;
                }
            }
        }
        /// <summary>
        /// 年级列表
        /// </summary>
        public ObservableCollection<DicModel> GradeList
        {
            get
            {
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<DicModel>();
                }
                return gradeList;
            }
        }
        /// <summary>
        /// 选中的年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            set { selectedGrade = value; RaisePropertyChanged("SelectedGrade"); }
        }
        /// <summary>
        /// 计划来源列表
        /// </summary>
        public ObservableCollection<DicModel> SourceList
        {
            get
            {
                if (sourceList == null)
                {
                    sourceList = new ObservableCollection<DicModel>();
                }
                return sourceList;
            }
        }
        /// <summary>
        /// 选中的来源
        /// </summary>
        public DicModel SelectedSource
        {
            get { return selectedSource; }
            set { selectedSource = value; RaisePropertyChanged("SelectedSource"); }
        }
        /// <summary>
        /// 计划时间
        /// </summary>
        public String PlanTime
        {
            get { return planTime; }
            set { planTime = value; RaisePropertyChanged("PlanTime"); }
        }
        /// <summary>
        /// 主题名称
        /// </summary>
        public String ThemeName
        {
            get { return themeName; }
            set { themeName = value; RaisePropertyChanged("ThemeName"); }
        }
        /// <summary>
        /// 目标列表
        /// </summary>
        public ObservableCollection<GoalModel> GoalList
        {
            get
            {
                if (goalList == null)
                {
                    goalList = new ObservableCollection<GoalModel>();
                }
                return goalList;
            }
        }
        /// <summary>
        /// 是否可以选择上一周
        /// </summary>
        public Boolean CanPreviousWeek
        {
            get { return canPreviousWeek; }
            set { canPreviousWeek = value; RaisePropertyChanged("CanPreviousWeek"); }
        }
        /// <summary>
        /// 是否可以选择下一周
        /// </summary>
        public Boolean CanNextWeek
        {
            get { return canNextWeek; }
            set { canNextWeek = value; RaisePropertyChanged("CanNextWeek"); }
        }
        /// <summary>
        /// 上午活动类型列表
        /// </summary>
        public ObservableCollection<ActivityTypeModel> MorningTypeList
        {
            get
            {
                if (morningTypeList == null)
                {
                    morningTypeList = new ObservableCollection<ActivityTypeModel>();
                }
                return morningTypeList;
            }
        }
        /// <summary>
        /// 下午活动类型列表
        /// </summary>
        public ObservableCollection<ActivityTypeModel> AfternoonTypeList
        {
            get
            {
                if (afternoonTypeList == null)
                {
                    afternoonTypeList = new ObservableCollection<ActivityTypeModel>();
                }
                return afternoonTypeList;
            }
        }
        /// <summary>
        /// 选中的年份
        /// </summary>
        public Int32 SelectedYear
        {
            get { return selectedYear; }
            set
            {
                // Example: with weeks spread over 2024 to 2026 and 2026 chosen, CanPreviousYear
                // becomes true and CanNextYear false, because no week starts or ends in 2027.
                selectedYear = value;
                RaisePropertyChanged("SelectedYear");
                // A neighbouring year is reachable if any week starts or ends in it, so a week
                // spanning 31 Dec to 6 Jan makes both years reachable.
                CanPreviousYear = allWeekList != null && allWeekList.Any(p => p.StartDate.Year == (selectedYear - 1) || p.EndDate.Year == (selectedYear - 1));
                CanNextYear = allWeekList != null && allWeekList.Any(p => p.StartDate.Year == (selectedYear + 1) || p.EndDate.Year == (selectedYear + 1));
            }
        }
        /// <summary>
        /// 是否可以往前选年
        /// </summary>
        public Boolean CanPreviousYear
        {
            get { return canPreviousYear; }
            set { canPreviousYear = value; RaisePropertyChanged("CanPreviousYear"); }
        }
        /// <summary>
        /// 是否可以往后选年
        /// </summary>
        public Boolean CanNextYear
        {
            get { return canNextYear; }
            set { canNextYear = value; RaisePropertyChanged("CanNextYear"); }
        }
        /// <summary>
        /// 周信息
        /// </summary>
        public TeachWeekInfoModel WeekInfo
        {
            get { return weekInfo; }
            set { weekInfo = value; RaisePropertyChanged("WeekInfo"); }
        }
        /// <summary>
        /// 来源类型枚举
        /// <para>0：本班级</para>
        /// <para>1：年级</para>
        /// <para>2：教研组</para>
        /// </summary>
        public Int32 SourceType
        {
            get { return sourceType; }
            // Only notifies. SetSourceType is the only writer of this property in this class.
            set { sourceType = value; RaisePropertyChanged("SourceType"); }
        }
        #endregion
        #region 命令
        /// <summary>
        /// 界面加载命令
        /// </summary>
        public ICommand UCPlanListLoadedCommand
        {
            // The command parameter must be the UCPlanList view itself, since it is cast directly.
            // The view and its progress bar are stored before Init because every later load
            // reaches the UI through them.
            get { return new RelayCommand<object>((x) => { ucPlanList = (UCPlanList)x; ixrovoProgressBar = (IxroVoSprocketProgressBar)ucPlanList.FindName("ixrovoProgressBar"); Init(); }); }
        }
        /// <summary>
        /// 选择周计划命令
        /// </summary>
        public ICommand SelectWeekCommand
        {
            // The parameter is the clicked week. Its info loads in the background while
            // ChangeLayout switches from the week list to the plan view, so the plan can appear
            // before its data arrives.
            get { return new RelayCommand<object>((x) => { SelectedWeek = (TeachWeekListModel)x; LoadWeekInfoAsync(); ChangeLayout(); }); }
        }
        /// <summary>
        /// 改变布局样式
        /// </summary>
        public ICommand ChangeLayoutCommand
        {
            // The year follows the week's end date: a week from 29 Dec 2025 to 4 Jan 2026 belongs
            // to 2026. The selected week is kept and restored after the list is rebuilt, since
            // clearing WeekList can clear a bound selection.
            get { return new RelayCommand(() => { SelectedYear = SelectedWeek.EndDate.Year; var week = SelectedWeek; WeekList.Clear(); foreach (var item in allWeekList) { if (item.StartDate.Year != selectedYear && item.EndDate.Year != selectedYear) { continue; } WeekList.Add(item); } SelectedWeek = week; ChangeLayout(); }); }
        }
        /// <summary>
        /// 查看上周计划
        /// </summary>
        public ICommand PreviousWeekCommand
        {
            // Relies on CanPreviousWeek so the index is never 0 here; the previous week may lie in
            // another year than the visible list.
            get { return new RelayCommand(() => { Int32 index = allWeekList.IndexOf(selectedWeek); SelectedWeek = allWeekList[index - 1]; LoadWeekInfoAsync(); }); }
        }
        /// <summary>
        /// 查看下周计划
        /// </summary>
        public ICommand NextWeekCommand
        {
            // Mirrors the previous-week command and relies on CanNextWeek to keep index + 1 inside
            // allWeekList. WeekList is not rebuilt, so after stepping into the next year the
            // visible list still shows the old year until a year command or the layout command
            // runs.
            get { return new RelayCommand(() => { Int32 index = allWeekList.IndexOf(selectedWeek); SelectedWeek = allWeekList[index + 1]; LoadWeekInfoAsync(); }); }
        }
        /// <summary>
        /// 查看上一年
        /// </summary>
        public ICommand PreviousYearCommand
        {
            // The selected week is kept even when it is not in the new year's list, so the plan
            // view still shows it.
            get { return new RelayCommand(() => { SelectedYear--; var week = SelectedWeek; WeekList.Clear(); foreach (var item in allWeekList) { if (item.StartDate.Year != selectedYear && item.EndDate.Year != selectedYear) { continue; } WeekList.Add(item); } SelectedWeek = week; }); }
        }
        /// <summary>
        /// 查看下一年
        /// </summary>
        public ICommand NextYearCommand
        {
            // SelectedYear++ updates the year buttons first, then the list is rebuilt from
            // allWeekList. Example: moving from 2025 to 2026 keeps a week from 29 Dec 2025 to 4
            // Jan 2026 visible, because its end date lies in 2026.
            get { return new RelayCommand(() => { SelectedYear++; var week = SelectedWeek; WeekList.Clear(); foreach (var item in allWeekList) { if (item.StartDate.Year != selectedYear && item.EndDate.Year != selectedYear) { continue; } WeekList.Add(item); } SelectedWeek = week; }); }
        }
        /// <summary>
        /// 显示活动详情
        /// </summary>
        public ICommand ShowActivityDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the activity row clicked in a day cell. The Changed handler
                    // below renames this same object in place.
                    var model = (WeekActivityListModel)x;
                    // The detail view receives the activity id together with the current
                    // SourceType.
                    var uc = new UCActivityPlanInfo(model.WeekActivityId, SourceType);
                    // A deleted activity is removed by reloading all activities of the week; a
                    // rename updates only the shown name.
                    uc.DeleteActivityComplated += (sender) =>
                    {
                        templateWindow.Close();
                        LoadActivityList();
                    };
                    uc.Changed += (sender, name) =>
                    {
                        model.ActivityName = name;
                    };
                    // The window is shown modelessly, so the plan screen stays usable.
                    // templateWindow is overwritten here, and the delete handler above closes it
                    // through that field.
                    templateWindow = new TemplateWindow() { Title = "计划详情", Owner = Window.GetWindow(ucPlanList) };
                    templateWindow.AddChild(uc);
                    templateWindow.Show();
                });
            }
        }
        /// <summary>
        /// 选择来源命令
        /// </summary>
        public ICommand SelectedSourceCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The clicked source is selected before the class picker is toggled, so the
                    // visibility check reads the new Tag.
                    var model = (DicModel)x;
                    SelectedSource = model;
                    // Only source tag "3" lets the user pick a class; the class list is still
                    // reloaded for other sources.
                    if (SelectedSource.Tag == "3")
                    {   //班主任可查看本班级或年级计划
                        ucPlanList.gridClass.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ucPlanList.gridClass.Visibility = Visibility.Collapsed;
                    }
                    // SourceType is worked out from the new source and the class selected before
                    // the reload. The class list reload that follows replaces SelectedClass.
                    SetSourceType();
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The class list must be reloaded before the week info because the week query
                    // reads the newly selected class.
                    Task.Factory.StartNew(LoadClassList).ContinueWith((t) => { LoadWeekInfo(); }).ContinueWith((t) =>
                    {
                        // A continuation attached with ContinueWith and no options runs whether
                        // the previous task finished or threw, so the progress bar is collapsed
                        // even when a load fails.
                        ucPlanList.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; }));
                    });
                });
            }
        }
        /// <summary>
        /// 选择年级班级命令
        /// </summary>
        public ICommand SelectedDicItemCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // A new grade changes which classes exist, so the class list is reloaded
                    // before the week info, as for a source change.
                    var model = (DicModel)x;
                    SelectedGrade = model;
                    SetSourceType();
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // Same chain as the source command: classes for the new grade first, then the
                    // week, then the progress bar is hidden on the UI thread.
                    Task.Factory.StartNew(LoadClassList).ContinueWith((t) => { LoadWeekInfo(); }).ContinueWith((t) =>
                        {
                            ucPlanList.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; }));
                        });
                });
            }
        }
        /// <summary>
        /// 选择班级命令
        /// </summary>
        public ICommand SelectedClassCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // A class change needs no list reload. SourceType is recomputed because, when
                    // the source Tag is "3", choosing a real class or the grade default switches
                    // it between 0 and 1.
                    var model = (DicModel)x;
                    SelectedClass = model;
                    SetSourceType();
                    LoadWeekInfoAsync();
                });
            }
        }
        /// <summary>
        /// 导出计划命令
        /// </summary>
        public ICommand ExportPlanCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // SaveFileDialog here comes from Microsoft.Win32 and its ShowDialog returns a
                    // nullable bool. Value is true only when the user confirms a path.
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "Word文档(*.docx)|*.docx";
                    // The week name is the default file name, and doc.Write saves the document
                    // built from the current screen state.
                    dialog.FileName = SelectedWeek.WeekName;
                    dialog.DefaultExt = "*.docx";
                    dialog.Title = "导出周计划";
                    if (dialog.ShowDialog().Value)
                    {
                        try
                        {
                            var path = dialog.FileName;

                            // The whole document is built in memory before the file is opened, so
                            // an exception while building leaves no file behind.
                            var doc = CreateDocument();
                            // File.Create replaces any existing file with the same path. The using
                            // block closes the stream before the open prompt appears.
                            using (FileStream fs = File.Create(path))
                            {
                                doc.Write(fs);
                            }

                            if (IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "导出成功，是否立即打开？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                            {
                                // Process.Start with a file path opens the file in the program
                                // associated with its extension.
                                System.Diagnostics.Process.Start(path);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from building, writing or the prompt are logged and
                            // reported with one generic message.
                            LogHelper.Error(ex);
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "导出失败");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 显示主题详情
        /// </summary>
        public ICommand OpenThemeDetailCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Uses the ThemeId stored on weekInfo, which SelectThemeCommand and
                    // DelThemeCommand update in place after their server calls succeed.
                    var uc = new UCThemeDetail(weekInfo.ThemeId);
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "主题详情";
                    templateWindow.Owner = Window.GetWindow(ucPlanList);
                    templateWindow.AddChild(uc);
                    templateWindow.Show();
                });
            }
        }
        /// <summary>
        /// 审核周计划
        /// </summary>
        public ICommand VerifyWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var result = IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "您确定要将当前教学计划标记为已审阅吗？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question);
                    if (result == IxroVoMessageBoxResult.Yes)
                    {
                        // The request names the selected class, the current user as verifier and
                        // the displayed week plan.
                        var model = new VerifyWeekModel() { ClassId = selectedClass.Id, VerifierId = ConfigBase.UserId, WeekPlanId = weekInfo.Id };
                        // The post is synchronous on the UI thread, so the screen waits for the
                        // server response.
                        var response = new VerifyWeekPlanHandler().PostWithJWT(model);
                        if (response != null && response.ResponseStatus == 1)
                        {
                            // Data must convert to true. A false answer and a failed call end in
                            // the same message.
                            if (Convert.ToBoolean(response.Data))
                            {
                                // After a successful mark, the local status becomes 3 and the
                                // buttons switch the same way LoadWeekInfo shows them for an
                                // own-class plan at status 3.
                                weekInfo.Status = 3;
                                ucPlanList.btnVerify.Visibility = Visibility.Collapsed;
                                ucPlanList.btnUse.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "标记失败");
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "标记失败");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 添加上午活动类型命令
        /// </summary>
        public ICommand AddMorningTypeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The grade Tag, or an empty string when no grade is selected, goes to the
                    // type editor. ShowDialog blocks until the editor closes, and Value is true
                    // only on confirmation.
                    EditTypeWindow editTypeWindow = new EditTypeWindow(selectedGrade != null ? selectedGrade.Tag : string.Empty);
                    editTypeWindow.Owner = Window.GetWindow(ucPlanList);
                    if (editTypeWindow.ShowDialog().Value)
                    {
                        var isSuccess = false;
                        Boolean isAdd = true;
                        // Status 0 means the grade-level week is not stored yet; it is created
                        // first so the type can reference weekInfo.Id.
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }
                        if (isAdd)
                        {
                            // When editTypeWindow.IsExsit is false, the name is also posted to the
                            // school's type dictionary, with a fresh Id and the school id as Tag.
                            if (!editTypeWindow.IsExsit)
                            {
                                DicModel dic = new DicModel();
                                dic.Id = Guid.NewGuid().ToString();
                                dic.DicName = editTypeWindow.TypeName;
                                dic.Tag = ConfigBase.SchoolId;
                                var handler1 = new AddActivityTypeHandler();
                                // The new name is added to the school's type dictionary without
                                // waiting for a result; a failure there does not stop the week
                                // type from being added.
                                handler1.PostWithJWTAsync(dic, null);
                            }

                            // TimePeriod is left unset here, while the afternoon command sets it
                            // to 1. IsMerge 1 makes the export merge the whole day range of the
                            // row into one cell.
                            var model = new ActivityTypeModel()
                            {
                                EndTime = editTypeWindow.EndTime,
                                Id = Guid.NewGuid().ToString(),
                                IsMerge = editTypeWindow.IsWholeWeek ? 1 : 0,
                                StartTime = editTypeWindow.StartTime,
                                TypeName = editTypeWindow.TypeName,
                                WeekId = weekInfo.Id,
                                FieldList = editTypeWindow.SelectedFieldList
                            };

                            var handler = new AddWeekActivityTypeHandler();
                            // The callback reaches MorningTypeList and the message boxes only
                            // through Dispatcher.BeginInvoke, so it does not depend on which
                            // thread the handler calls it on.
                            handler.PostWithJWTAsync(model, delegate (HttpResponseModel result)
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    ucPlanList.Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        isSuccess = Convert.ToBoolean(result.Data);
                                        if (isSuccess)
                                        {
                                            // Keeps the list ordered by start time: the new type
                                            // goes before the first later one, or at the end.
                                            // StartTime must parse as a time or DateTime.Parse
                                            // throws on the UI thread.
                                            var tempModel = MorningTypeList.FirstOrDefault(p => DateTime.Parse(p.StartTime) > DateTime.Parse(model.StartTime));
                                            // Example: for a list starting at 08:00, 09:30 and
                                            // 10:30, a new type at 09:00 finds 09:30 at index 1
                                            // and is inserted there. A new type at 11:00 finds no
                                            // later entry and is appended.
                                            if (tempModel == null)
                                            {
                                                MorningTypeList.Add(model);
                                            }
                                            else
                                            {
                                                Int32 index = MorningTypeList.IndexOf(tempModel);
                                                MorningTypeList.Insert(index, model);
                                            }
                                            // Gives the new type empty day buckets for the week
                                            // starting at weekInfo.StartDate so its cells can
                                            // accept activities.
                                            model.SetDayPlan(null, weekInfo.StartDate);
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增类型失败！");
                                        }
                                    }));
                                }
                                else
                                {
                                    ucPlanList.Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增类型失败！");
                                    }));
                                }
                            });
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 添加下午活动类型命令
        /// </summary>
        public ICommand AddAfternoonTypeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same flow as the morning command, with the afternoon list as the target.
                    EditTypeWindow editTypeWindow = new EditTypeWindow(selectedGrade != null ? selectedGrade.Tag : string.Empty);
                    editTypeWindow.Owner = Window.GetWindow(ucPlanList);
                    if (editTypeWindow.ShowDialog().Value)
                    {
                        var isSuccess = false;
                        Boolean isAdd = true;
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }
                        if (isAdd)
                        {
                            if (!editTypeWindow.IsExsit)
                            {
                                DicModel dic = new DicModel();
                                dic.Id = Guid.NewGuid().ToString();
                                dic.DicName = editTypeWindow.TypeName;
                                dic.Tag = ConfigBase.SchoolId;
                                var handler1 = new AddActivityTypeHandler();
                                handler1.PostWithJWTAsync(dic, null);
                            }

                            // Differs from the morning model only in TimePeriod 1. That value
                            // files the type into AfternoonTypeList on reload and on delete.
                            var model = new ActivityTypeModel()
                            {
                                EndTime = editTypeWindow.EndTime,
                                Id = Guid.NewGuid().ToString(),
                                IsMerge = editTypeWindow.IsWholeWeek ? 1 : 0,
                                StartTime = editTypeWindow.StartTime,
                                TypeName = editTypeWindow.TypeName,
                                WeekId = weekInfo.Id,
                                FieldList = editTypeWindow.SelectedFieldList,
                                TimePeriod = 1
                            };
                            var handler = new AddWeekActivityTypeHandler();
                            handler.PostWithJWTAsync(model, delegate (HttpResponseModel result)
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    ucPlanList.Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        isSuccess = Convert.ToBoolean(result.Data);
                                        if (isSuccess)
                                        {
                                            // Example: in an afternoon list of 13:00 and 15:00, a
                                            // new type at 14:00 finds 15:00 at index 1 and is
                                            // inserted before it, so the order becomes 13:00,
                                            // 14:00, 15:00.
                                            var tempModel = AfternoonTypeList.FirstOrDefault(p => DateTime.Parse(p.StartTime) > DateTime.Parse(model.StartTime));
                                            if (tempModel == null)
                                            {
                                                AfternoonTypeList.Add(model);
                                            }
                                            else
                                            {
                                                Int32 index = AfternoonTypeList.IndexOf(tempModel);
                                                AfternoonTypeList.Insert(index, model);
                                            }
                                            // Gives the new type the same empty buckets as the
                                            // morning command does, based on the displayed week's
                                            // start date.
                                            model.SetDayPlan(null, weekInfo.StartDate);
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增类型失败！");
                                        }
                                    }));
                                }
                                else
                                {
                                    ucPlanList.Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增类型失败！");
                                    }));
                                }
                            });
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 添加活动命令
        /// </summary>
        public ICommand AddActivityCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    // SelectedGrade must be set, because its Id goes both to the activity editor
                    // and into the new record.
                    EditActivityWindow w = new EditActivityWindow(SelectedGrade.Id);
                    w.Owner = Window.GetWindow(ucPlanList);
                    if (w.ShowDialog().Value)
                    {
                        Boolean isAdd = true;
                        Boolean isSuccess = false;
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }

                        // The command parameter is the day cell; for a whole-week cell no date is
                        // sent.
                        DayPlanModel dm = (DayPlanModel)x;

                        // The activity gets a fresh client-side Guid as Id. The local row reuses
                        // it as WeekActivityId, so later detail and move calls refer to the same
                        // record.
                        AddPlanToWeekModel model = new AddPlanToWeekModel()
                        {
                            ActivityTypeId = dm.TypeId,
                            AdderId = ConfigBase.UserId,
                            GradeId = SelectedGrade.Id,
                            IsWholeWeek = dm.IsWholeWeek,
                            WeekId = weekInfo.Id,
                            Id = Guid.NewGuid().ToString(),
                            Intro = w.Summary,
                            ActivityName = w.ActivityName,
                            LastModifier = ConfigBase.UserId
                        };

                        if (!dm.IsWholeWeek)
                        {
                            model.ActivityDate = dm.Date;
                        }

                        // When creating the week fails, the activity is not sent and the failure
                        // message is shown.
                        if (isAdd)
                        {
                            try
                            {
                                var addWeekActivityHandler = new AddPlanToWeekHandler();
                                var response = addWeekActivityHandler.PostWithJWT(model);
                                // A missing response, a status other than 1, or Data that is false
                                // all leave isSuccess false. Exceptions are logged and treated the
                                // same way.
                                if (response != null && response.ResponseStatus == 1)
                                {
                                    isSuccess = Convert.ToBoolean(response.Data);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex);
                            }
                        }

                        if (isSuccess)
                        {
                            // The local row is built from the request rather than from a server
                            // reply, so it carries just the fields set here.
                            var m = new WeekActivityListModel()
                            {
                                ActivityName = model.ActivityName,
                                IsWholeWeek = model.IsWholeWeek,
                                TypeId = model.ActivityTypeId,
                                WeekId = model.WeekId,
                                WeekActivityId = model.Id
                            };

                            if (!m.IsWholeWeek)
                            {
                                m.ActivityDate = model.ActivityDate;
                            }

                            // Adding to the cell's ActivityList shows the activity at once,
                            // without reloading the week.
                            dm.ActivityList.Add(m);

                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增计划成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增计划失败！");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 编辑类型命令
        /// </summary>
        public ICommand EditTypeCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var model = (ActivityTypeModel)x;
                    // The editor is prefilled with the type's current name, start and end times
                    // and fields.
                    EditTypeWindow editTypeWindow = new EditTypeWindow(selectedGrade != null ? selectedGrade.Tag : string.Empty, model.TypeName, model.StartTime, model.EndTime, model.FieldList);
                    editTypeWindow.Owner = Window.GetWindow(ucPlanList);
                    if (editTypeWindow.ShowDialog().Value)
                    {
                        Boolean isAdd = true;
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }

                        if (isAdd)
                        {
                            if (!editTypeWindow.IsExsit)
                            {
                                DicModel dic = new DicModel();
                                dic.Id = Guid.NewGuid().ToString();
                                dic.DicName = editTypeWindow.TypeName;
                                dic.Tag = ConfigBase.SchoolId;
                                var handler1 = new AddActivityTypeHandler();
                                handler1.PostWithJWTAsync(dic, null);
                            }

                            // Only the edited values and the existing Id are sent. WeekId, IsMerge
                            // and TimePeriod are not part of the update.
                            var m = new ActivityTypeModel()
                            {
                                EndTime = editTypeWindow.EndTime,
                                StartTime = editTypeWindow.StartTime,
                                TypeName = editTypeWindow.TypeName,
                                Id = model.Id,
                                FieldList = editTypeWindow.SelectedFieldList
                            };

                            // The update runs on a background task. The continuation below reads
                            // its boolean result and also runs off the UI thread.
                            Task.Factory.StartNew(() =>
                            {
                                var handler = new UpdateWeekActivityTypeHandler();
                                var result = handler.PostWithJWT(m);
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    return Convert.ToBoolean(result.Data);
                                }
                                return false;
                            }).ContinueWith(t =>
                            {
                                if (t.Result)
                                {
                                    // A changed start time can change the order of types, so the
                                    // whole week is reloaded; otherwise the fields are patched in
                                    // place on the UI thread. EndTime is not copied back here.
                                    if (model.StartTime != m.StartTime)
                                    {
                                        // LoadWeekInfo does its own Dispatcher hand-off, so it can
                                        // be called from this background continuation.
                                        LoadWeekInfo();
                                    }
                                    else
                                    {
                                        // Invoke blocks the worker until the UI thread has patched
                                        // the model.
                                        ucPlanList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            model.StartTime = m.StartTime;
                                            model.TypeName = m.TypeName;
                                            model.FieldList = m.FieldList;
                                        }));
                                    }
                                }
                                else
                                {
                                    ucPlanList.Dispatcher.Invoke(new Action(() =>
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "修改活动类型失败");
                                    }));
                                }
                            });
                        }
                    }
                }, x =>
                {
                    // The CanExecute part accepts only activity type rows, so any other parameter
                    // leaves the command disabled.
                    if (x is ActivityTypeModel)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
            }
        }
        /// <summary>
        /// 删除类型命令
        /// </summary>
        public ICommand DeleteTypeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is the type row whose delete action was triggered.
                    var model = (ActivityTypeModel)x;
                    // A type can be deleted only when no day and no whole-week bucket holds
                    // activities.
                    if (model.Monday.ActivityList.Count > 0
                         || model.Tuesday.ActivityList.Count > 0
                         || model.Wednesday.ActivityList.Count > 0
                         || model.Thursday.ActivityList.Count > 0
                         || model.Friday.ActivityList.Count > 0
                         || model.Saturday.ActivityList.Count > 0
                         || model.Sunday.ActivityList.Count > 0
                         || model.WholeWeek.ActivityList.Count > 0)
                    {
                        // Returns before the confirmation prompt, so nothing is sent while
                        // activities remain.
                        IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "请先删除本周属于该类型的所有活动，再删除类型", string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Error);
                        return;
                    }
                    var result = IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "您确定要删除该活动类型吗？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question);
                    if (result == IxroVoMessageBoxResult.Yes)
                    {
                        var handler = new DelWeekActivityTypeHandler();
                        // Only the type Id is posted, and the post is synchronous on the UI
                        // thread.
                        var response = handler.PostWithJWT(model.Id);
                        Boolean isDel = false;
                        if (response != null && response.ResponseStatus == 1)
                        {
                            isDel = Convert.ToBoolean(response.Data);
                        }
                        if (isDel)
                        {
                            // TimePeriod 0 is the morning list; any other value is removed from
                            // the afternoon list.
                            if (model.TimePeriod == 0)//0上午
                            {
                                MorningTypeList.Remove(model);
                            }
                            else//1下午
                            {
                                AfternoonTypeList.Remove(model);
                            }
                            // Removing the same instance drops its row from the grid, and no
                            // reload follows.
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "删除活动类型成功");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "删除活动类型失败");
                        }
                    }
                }, x =>
                {
                    if (x is ActivityTypeModel)
                    {
                        // Deletion is enabled only for a stored week (status 3).
                        return WeekInfo != null && WeekInfo.Status == 3;
                    }
                    else
                    {
                        return false;
                    }
                });
            }
        }
        /// <summary>
        /// 选择主题命令
        /// </summary>
        public ICommand SelectThemeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A missing grade, or a grade with an empty Tag, is passed as an empty string.
                    UCSelectTheme uc = new UCSelectTheme((selectedGrade != null && !string.IsNullOrEmpty(selectedGrade.Tag) ? selectedGrade.Tag : string.Empty));
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "选择主题";
                    templateWindow.AddChild(uc);
                    templateWindow.Owner = Window.GetWindow(ucPlanList);
                    templateWindow.Show();
                    // The handler is attached after Show. The window is modeless, so the user
                    // actions that raise Closed are handled only after this line has run.
                    uc.Closed += (sender, themeId, themeName) =>
                        {
                            Boolean isAdd = true;
                            var isSuccess = false;
                            if (SourceType == 1 && WeekInfo.Status == 0)
                            {
                                isAdd = AddWeek();
                            }
                            if (isAdd)
                            {
                                //保存修改
                                try
                                {
                                    // The theme is saved against weekInfo.Id, which AddWeek has
                                    // stored just before when the week was not yet saved.
                                    UpdateWeekThemeModel updateModel = new UpdateWeekThemeModel() {
                                        WeekId = weekInfo.Id,
                                        ThemeId = themeId
                                    };
                                    var handler = new SetWeekThemeHandler();
                                    var response = handler.PostWithJWT(updateModel);
                                    if (response != null && response.ResponseStatus == 1)
                                    {
                                        isSuccess = Convert.ToBoolean(response.Data);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Error(ex);
                                }
                            }
                            if (isSuccess)
                            {
                                // Both the stored id and the displayed name change only after the
                                // server confirms.
                                weekInfo.ThemeId = themeId;
                                ThemeName = themeName;
                                IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "保存主题成功！");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "保存主题失败！");
                            }
                            // The selector window is closed whether or not saving worked.
                            templateWindow.Close();
                        };
                });
            }
        }
        /// <summary>
        /// 删除主题信息
        /// </summary>
        public ICommand DelThemeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var result = IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "您确定要删除该主题吗？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question);
                    if (result == IxroVoMessageBoxResult.Yes)
                    {
                        try
                        {
                            var isSuccess = false;
                            var handler = new DelWeekThemeHandler();
                            // Posts only the week id, which removes the theme reference from that
                            // week.
                            var response = handler.PostWithJWT(weekInfo.Id);
                            if (response != null && response.ResponseStatus == 1)
                            {
                                isSuccess = Convert.ToBoolean(response.Data);
                            }
                            if (isSuccess)
                            {
                                // Clearing ThemeName also drops the theme row from any later
                                // export.
                                weekInfo.ThemeId = string.Empty;
                                ThemeName = string.Empty;
                                IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "删除主题成功！");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "删除主题失败！");
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 添加目标命令
        /// </summary>
        public ICommand AddGoalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EditTargetWindow w = new EditTargetWindow();
                    w.Owner = Window.GetWindow(ucPlanList);
                    if (w.ShowDialog().Value)
                    {
                        Boolean isAdd = true;
                        Boolean isSuccess = false;
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }
                        // OrderNum is one past the largest present value, not the count: goals
                        // numbered 1, 2 and 5 give 6, and an empty list gives 1. The model is
                        // built before the week check, with weekInfo.Id as ObjectId.
                        var model = new GoalModel() {
                            Id = Guid.NewGuid().ToString(),
                            Intro = w.TargetDec,
                            Name = w.TargetName,
                            ObjectId = weekInfo.Id,
                            OrderNum = GoalList.Count > 0 ? (GoalList.Max(p => p.OrderNum) + 1) : 1
                        };

                        if (isAdd)
                        {
                            try
                            {
                                var addWeekGoalHandler = new AddWeekGoalHandler();
                                var response = addWeekGoalHandler.PostWithJWT(model);
                                if (response != null && response.ResponseStatus == 1)
                                {
                                    isSuccess = Convert.ToBoolean(response.Data);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex);
                            }
                        }
                        if (isSuccess)
                        {
                            // The goal is added locally only after the server accepts it, so the
                            // list shows server order followed by newly added goals.
                            GoalList.Add(model);
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增目标成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增目标失败！");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 编辑目标命令
        /// </summary>
        public ICommand EditGoalCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var model = (GoalModel)x;
                    var window = new EditTargetWindow(model.Name, model.Intro);
                    window.Owner = Window.GetWindow(ucPlanList);
                    if (window.ShowDialog().Value)
                    {
                        var isSuccess = false;
                        // The model is changed before the server call, so on failure the screen
                        // keeps the new text.
                        model.Name = window.TargetName;
                        model.Intro = window.TargetDec;
                        try
                        {
                            // Sends the edited model as a whole, including its Id, ObjectId and
                            // OrderNum.
                            var handler = new UpdateWeekGoalHandler();
                            var response = handler.PostWithJWT(model);
                            if (response != null && response.ResponseStatus == 1)
                            {
                                isSuccess = Convert.ToBoolean(response.Data);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                        if (isSuccess)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "修改目标成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "修改目标失败！");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 删除目标命令
        /// </summary>
        public ICommand DeleteGoalCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var result = IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "您确定要删除此目标吗？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question);
                    if (result == IxroVoMessageBoxResult.Yes)
                    {
                        // The cast runs only after confirmation. The parameter is the goal row
                        // itself.
                        var model = (GoalModel)x;
                        var isSuccess = false;
                        try
                        {
                            var handler = new DelWeekGoalHandler();
                            var response = handler.PostWithJWT(model.Id);
                            if (response != null && response.ResponseStatus == 1)
                            {
                                isSuccess = Convert.ToBoolean(response.Data);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                        if (isSuccess)
                        {
                            // Removes the same instance that was passed in as the command
                            // parameter.
                            GoalList.Remove(model);
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "删除目标成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "删除目标失败！");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 引用本周计划
        /// </summary>
        public ICommand UseWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Stays true when the grade has no plan this week or when the user confirms
                    // the overwrite.
                    var isPublish = true;
                    // A positive GradeClassWeekStatus means the grade already has a plan this
                    // week, and reuse overwrites it only after confirmation.
                    if (weekInfo.GradeClassWeekStatus > 0)
                    {
                        var ixroVoMessageBoxResult = IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "当前年级本周已存在教学计划，如果继续引用将覆盖原有安排，是否确认引用？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question);
                        if (ixroVoMessageBoxResult == IxroVoMessageBoxResult.No)
                        {
                            isPublish = false;
                        }
                    }
                    if (isPublish)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        Task.Factory.StartNew(() =>
                        {
                            // The reuse request applies the displayed week's id and dates to the
                            // selected grade, for the current teacher and school.
                            UseWeekModel useWeekModel = new UseWeekModel()
                            {
                                GradeId = selectedGrade.Id,
                                EndDate = weekInfo.EndDate,
                                StartDate = weekInfo.StartDate,
                                TeacherId = ConfigBase.UserId,
                                SchoolId = ConfigBase.SchoolId,
                                WeekId = weekInfo.Id
                            };
                            UseWeekPlanToGradeHandler handle = new UseWeekPlanToGradeHandler();
                            HttpResponseModel hrm = handle.PostWithJWT(useWeekModel);
                            // The three checks are folded into one bool, so the continuation
                            // branches on t.Result alone.
                            return hrm != null && hrm.ResponseStatus == 1 && Convert.ToBoolean(hrm.Data);
                        }).ContinueWith((t) =>
                        {
                            if (t.Result)
                            {
                                // On success the week is reloaded to show the reused plan.
                                LoadWeekInfo();
                            }
                            else
                            {
                                ucPlanList.Dispatcher.Invoke(new Action(() =>
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "引用周计划失败");
                                }));
                            }
                        }).ContinueWith((t) =>
                        {
                            // Runs after either branch, and also after a faulted step, so the
                            // progress bar is hidden in every one of these cases.
                            ucPlanList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
                    }
                });
            }
        }
        /// <summary>
        /// 选择课件命令
        /// </summary>
        public ICommand SelectCoursewareCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var model = (DayPlanModel)x;
                    // Each SelectedCourseware event adds a separate activity to the cell passed as
                    // the command parameter.
                    SelectCourseWindow courseWindow = new SelectCourseWindow();
                    courseWindow.SelectedCourseware += (sender, cousewareModel) =>
                    {
                        Boolean isAdd = true;
                        Boolean isSuccess = false;
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }

                        // Same request as a typed activity, with the courseware's name as the
                        // activity name and its Id as CoursewareId.
                        AddPlanToWeekModel addModel = new AddPlanToWeekModel()
                        {
                            ActivityTypeId = model.TypeId,
                            AdderId = ConfigBase.UserId,
                            GradeId = SelectedGrade.Id,
                            IsWholeWeek = model.IsWholeWeek,
                            WeekId = weekInfo.Id,
                            Id = Guid.NewGuid().ToString(),
                            ActivityName = cousewareModel.CoursewareName,
                            LastModifier = ConfigBase.UserId,
                            CoursewareId = cousewareModel.Id
                        };

                        if (!model.IsWholeWeek)
                        {
                            addModel.ActivityDate = model.Date;
                        }

                        if (isAdd)
                        {
                            try
                            {
                                var addWeekActivityHandler = new AddPlanToWeekHandler();
                                var response = addWeekActivityHandler.PostWithJWT(addModel);
                                if (response != null && response.ResponseStatus == 1)
                                {
                                    isSuccess = Convert.ToBoolean(response.Data);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex);
                            }
                        }

                        if (isSuccess)
                        {
                            var m = new WeekActivityListModel()
                            {
                                ActivityName = addModel.ActivityName,
                                IsWholeWeek = addModel.IsWholeWeek,
                                TypeId = addModel.ActivityTypeId,
                                WeekId = addModel.WeekId,
                                WeekActivityId = addModel.Id
                            };

                            if (!m.IsWholeWeek)
                            {
                                m.ActivityDate = addModel.ActivityDate;
                            }

                            model.ActivityList.Add(m);

                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增计划成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增计划失败！");
                        }
                    };
                    courseWindow.Owner = Window.GetWindow(ucPlanList);
                    // Show, not ShowDialog, so the handler above runs later, when a courseware is
                    // picked.
                    courseWindow.Show();
                });
            }
        }
        /// <summary>
        /// 选择活动计划命令
        /// </summary>
        public ICommand SelectActivityPlanCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var model = (DayPlanModel)x;
                    // The request is prepared before the picker opens. The date, type and grade
                    // therefore come from the cell and the selection at the moment the command
                    // runs.
                    AddPlanToWeekModel addModel = new AddPlanToWeekModel()
                    {
                        ActivityTypeId = model.TypeId,
                        AdderId = ConfigBase.UserId,
                        GradeId = SelectedGrade.Id,
                        IsWholeWeek = model.IsWholeWeek,
                        WeekId = weekInfo.Id,
                        Id = Guid.NewGuid().ToString(),
                        LastModifier = ConfigBase.UserId
                    };

                    if (!model.IsWholeWeek)
                    {
                        addModel.ActivityDate = model.Date;
                    }

                    // The view writes the chosen CoursewareId into addModel and hands back the row to show.
                    UCSelectActivityPlan uc = new UCSelectActivityPlan(addModel);
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "选择活动计划";
                    templateWindow.AddChild(uc);
                    templateWindow.Owner = Window.GetWindow(ucPlanList);
                    templateWindow.Show();
                    uc.Closed += (sender, m) =>
                    {
                        Boolean isAdd = true;
                        Boolean isSuccess = false;
                        if (SourceType == 1 && WeekInfo.Status == 0)
                        {
                            isAdd = AddWeek();
                        }

                        // The activity name comes from the row the picker returns and overwrites
                        // any name already set on the shared request.
                        addModel.ActivityName = m.ActivityName;
                        if (isAdd)
                        {
                            var response = new AddPlanToWeekHandler().PostWithJWT(addModel);
                            // Success needs a response, status 1, and Data that converts to true.
                            isSuccess = response != null && response.ResponseStatus == 1 && Convert.ToBoolean(response.Data);
                        }

                        if (isSuccess)
                        {
                            // The returned row is added as it is, so its displayed fields come
                            // from the picker, not from addModel.
                            model.ActivityList.Add(m);
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增计划成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "新增计划失败！");
                        }
                        // The picker window is closed whether or not the post worked.
                        templateWindow.Close();
                    };
                });
            }
        }
        #endregion
        #region 方法
        #region DragOver
        void IDropTarget.DragOver(DropInfo dropInfo)
        {
            // The dragged data must be an activity row, and the drop target must be a Border whose
            // DataContext is a day cell. Any other combination leaves the default effects.
            if (dropInfo.Data is WeekActivityListModel && dropInfo.VisualTarget is Border && (dropInfo.VisualTarget as Border).DataContext is DayPlanModel)
            {
                // Example: dragging a Monday activity onto its own Monday cell matches both type
                // and date, so no highlight or Move is set. Dragging it to Tuesday in the same
                // type row differs in date and is accepted.
                var target = (dropInfo.VisualTarget as Border).DataContext as DayPlanModel;
                var source = dropInfo.Data as WeekActivityListModel;
                if (target != null && source != null)
                {
                    // A drop is offered only when the type or the date differs; leaving Effects
                    // unset on the same cell means the library refuses the drop.
                    if (target.TypeId != source.TypeId || target.Date.Date != source.ActivityDate.Date)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                        dropInfo.Effects = DragDropEffects.Move;
                    }
                }
            }
        }
        #endregion
        #region Drop
        void IDropTarget.Drop(DropInfo dropInfo)
        {
            // DragInfo is required here because the source collection it carries is where the
            // moved item is removed from.
            if (dropInfo.Data is WeekActivityListModel && dropInfo.VisualTarget is Border && (dropInfo.VisualTarget as Border).DataContext is DayPlanModel && dropInfo.DragInfo != null)
            {
                // The casts repeat the checks above, so neither result can be null here.
                // ChangeActivityDate then posts synchronously on the UI thread, and the drop waits
                // for the server.
                var target = (dropInfo.VisualTarget as Border).DataContext as DayPlanModel;
                var source = dropInfo.Data as WeekActivityListModel;
                // The server is updated before the local lists, so a rejected move leaves the item
                // in its original cell.
                Boolean isSuccess = ChangeActivityDate(source.WeekActivityId, target.TypeId, target.Date, target.IsWholeWeek);
                if (isSuccess)
                {
                    // The item is added to the target before it is removed from the source; when
                    // the drop lands in the same collection it would stay present, but DragOver
                    // only allows drops that change type or date.
                    target.ActivityList.Add(source);

                    //更改类型
                    source.ActivityDate = target.Date;
                    // The dragged row takes the target's type and whole-week flag, together with
                    // the date set above, so later moves and the export treat it as part of its
                    // new cell.
                    source.TypeId = target.TypeId;
                    source.IsWholeWeek = target.IsWholeWeek;
                    (dropInfo.DragInfo.SourceCollection as IList).Remove(source);
                }
                else
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucPlanList), "调整活动时间失败");
                }
            }
        }
        #endregion
        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The loads run strictly in sequence: the class list needs the selected week's YearId
            // and the selected grade, and the week info needs source, grade and class, so
            // reordering them would query with empty ids.
            Task.Factory.StartNew(LoadWeekList).ContinueWith((t) => { LoadSourceList(); }).ContinueWith((t) => { LoadGradeList(); })
            .ContinueWith((t) =>
            {
                // LoadClassList runs only after LoadGradeList, so the class query carries the
                // grade chosen there.
                LoadClassList();
            })
            .ContinueWith((t) => { LoadWeekInfo(); })
            .ContinueWith((t) =>
            {
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    // The progress bar is collapsed once the whole chain has run, whatever the
                    // outcome of each step.
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }
        #endregion
        #region 加载数据
        /// <summary>
        /// 加载周计划列表
        /// </summary>
        private void LoadWeekList()
        {
            // Weeks are fetched per school. GetWithJWT blocks the background thread that runs
            // Init.
            var handler = new GetTeachWeekListForSelectHandler(ConfigBase.SchoolId);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Parsing and every list change run inside Dispatcher.Invoke. The worker waits
                // until the week list and the selection are in place before LoadSourceList starts.
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // The parsed list replaces allWeekList. If parsing throws, the error is
                        // logged and the visible list is left as it was.
                        allWeekList = JsonHelper.ToObject<List<TeachWeekListModel>>(result.Data.ToString());

                        WeekList.Clear();
                        foreach (var item in allWeekList)
                        {
                            // A week is listed when its start or end date falls in the selected
                            // year, so a week spanning New Year appears in both years.
                            if (item.StartDate.Year != selectedYear && item.EndDate.Year != selectedYear)
                            {
                                continue;
                            }
                            WeekList.Add(item);
                        }
                        if (WeekList.Count > 0)
                        {
                            // The week flagged as current is chosen first; otherwise the first
                            // visible week. With no week in the current year nothing is selected
                            // and later loads run with null selectedWeek.
                            var tempSelected = WeekList.FirstOrDefault(p => p.IsCurrent);
                            if (tempSelected != null)
                            {
                                SelectedWeek = tempSelected;
                            }
                            else
                            {
                                SelectedWeek = WeekList[0];
                            }
                            // Set after SelectedWeek because this setter computes the year buttons
                            // from allWeekList, which is only now complete.
                            SelectedYear = SelectedWeek.EndDate.Year;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }
        /// <summary>
        /// 加在来源列表
        /// </summary>
        private void LoadSourceList()
        {
            // Sources are fetched per school. An unsuccessful response leaves the list and the
            // selection unchanged.
            GetTeachPlanSourceHandler handler = new GetTeachPlanSourceHandler(ConfigBase.SchoolId);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var resultList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                        SourceList.Clear();
                        foreach (var item in resultList)
                        {
                            SourceList.Add(item);
                        }

                        if (SourceList.Count > 0)
                        {
                            // The first source becomes the default, and the class picker
                            // visibility follows its Tag, the same way SelectedSourceCommand sets
                            // it.
                            SelectedSource = SourceList[0];
                            ucPlanList.gridClass.Visibility = SelectedSource.Tag == "3" ? Visibility.Visible : Visibility.Collapsed;

                            // The source selector is shown only when there is more than one source
                            // to choose from.
                            if (SourceList.Count > 1)
                            {
                                ucPlanList.spSource.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }
        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // Grades are requested with both the school id and the current user id.
            GetTeachPlanGradeHandler handler = new GetTeachPlanGradeHandler(ConfigBase.SchoolId, ConfigBase.UserId);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var resultList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                        GradeList.Clear();
                        foreach (var item in resultList)
                        {
                            GradeList.Add(item);
                        }

                        if (GradeList.Count > 0)
                        {
                            // The first grade becomes the selection that the class and week
                            // queries read next.
                            SelectedGrade = GradeList[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }
        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            // Called off the UI thread and reads the current week and grade; a null selection
            // sends empty ids.
            GetClassListForFilterHandler handler = new GetClassListForFilterHandler(selectedWeek != null ? selectedWeek.YearId : string.Empty, selectedGrade != null ? selectedGrade.Id : string.Empty, true);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Parsing happens on the worker thread. Only the list changes are marshalled to
                // the UI thread.
                var resultList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    // The list is cleared even when the server returns no classes, and
                    // SelectedClass then keeps its previous value.
                    classList.Clear();
                    // The selection changes only when at least one class comes back.
                    if (resultList != null && resultList.Count > 0)
                    {
                        foreach (var item in resultList)
                        {
                            classList.Add(item);
                        }
                        // The first class returned is treated as the grade default and renamed for
                        // display; SetSourceType and LoadWeekInfo treat an entry with an empty Id
                        // as the grade-level choice.
                        SelectedClass = classList[0];
                        SelectedClass.DicName = "年级默认";
                    }
                }));
            }
        }
        /// <summary>
        /// 加载周信息
        /// </summary>
        private void LoadWeekInfoAsync()
        {
            // Must be called on the UI thread, because it sets the progress bar directly before
            // starting the background load.
            ixrovoProgressBar.Visibility = Visibility.Visible;

            Task.Factory.StartNew(LoadWeekInfo).ContinueWith((t) =>
            {
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }
        /// <summary>
        /// 加载周信息
        /// </summary>
        private void LoadWeekInfo()
        {
            // The grade id is sent only when a class is selected and its Id is empty (the
            // grade-default entry); for a real class the grade argument is empty and only the
            // class id identifies the plan. With no week selected both dates fall back to now.
            GetTeachWeekInfoHandler handler = new GetTeachWeekInfoHandler(ConfigBase.SchoolId, selectedClass != null && string.IsNullOrEmpty(SelectedClass.Id) && selectedGrade != null ? selectedGrade.Id : string.Empty, selectedClass != null ? selectedClass.Id : string.Empty, selectedSource != null ? selectedSource.Id : string.Empty, selectedSource != null ? selectedSource.Tag : string.Empty, selectedWeek != null ? selectedWeek.StartDate : DateTime.Now, selectedWeek != null ? selectedWeek.EndDate : DateTime.Now);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var model = JsonHelper.ToObject<TeachWeekInfoModel>(result.Data.ToString());
                // A response that parses to null leaves the previous week on screen.
                if (model != null)
                {
                    // SetDayPlan runs here on the worker thread, before the model is published to
                    // the UI, so each type already holds its per-day buckets when the lists are
                    // filled; types with no activities still get empty buckets so day cells and
                    // the export never see null lists.
                    if (model.ActivityTypeList != null && model.ActivityTypeList.Count > 0)
                    {
                        foreach (var item in model.ActivityTypeList)
                        {
                            if (model.ActivityList != null && model.ActivityList.Count > 0)
                            {
                                item.SetDayPlan(model.ActivityList.Where(p => p.TypeId == item.Id).ToList(), model.StartDate);
                            }
                            else
                            {
                                item.SetDayPlan(null, model.StartDate);
                            }
                        }
                    }
                    ucPlanList.Dispatcher.Invoke(new Action(() =>
                    {
                        // WeekInfo is replaced first, so bindings and commands that read it see
                        // the new week before the lists are refilled.
                        WeekInfo = model;

                        // Example: a week from 3 Mar 2025 to 9 Mar 2025 is shown as
                        // "2025年03月03日~2025年03月09日".
                        PlanTime = string.Format("{0}~{1}", model.StartDate.ToString("yyyy年MM月dd日"), model.EndDate.ToString("yyyy年MM月dd日"));
                        ThemeName = model.ThemeName;
                        // Both buttons are hidden first so a previous week's state never leaks
                        // through; then at most one is shown: source type 2 always offers reuse,
                        // and own-class plans offer verify at status 2 and reuse at status 3.
                        ucPlanList.btnUse.Visibility = Visibility.Collapsed;
                        ucPlanList.btnVerify.Visibility = Visibility.Collapsed;
                        if (sourceType == 2)
                        {
                            ucPlanList.btnUse.Visibility = Visibility.Visible;
                        }
                        else if (sourceType == 0)
                        {
                            if (model.Status == 2)
                            {
                                ucPlanList.btnVerify.Visibility = Visibility.Visible;
                            }
                            else if (model.Status == 3)
                            {
                                ucPlanList.btnUse.Visibility = Visibility.Visible;
                            }
                        }
                        // Goals are cleared and refilled rather than replaced, so the view stays
                        // bound to the same collection.
                        GoalList.Clear();
                        if (model.GoalList != null && model.GoalList.Count > 0)
                        {
                            foreach (var item in model.GoalList)
                            {
                                GoalList.Add(item);
                            }
                        }
                        // Both type lists are cleared even when the new week has no types, so no
                        // rows from the previous week stay in the grid.
                        MorningTypeList.Clear();
                        AfternoonTypeList.Clear();
                        if (model.ActivityTypeList != null && model.ActivityTypeList.Count > 0)
                        {
                            // Types are split only on TimePeriod 0 and 1; any other value appears
                            // in neither list and is also skipped by the export and by AddWeek.
                            foreach (var item in model.ActivityTypeList.Where(p => p.TimePeriod == 0))
                            {
                                MorningTypeList.Add(item);
                            }
                            foreach (var item in model.ActivityTypeList.Where(p => p.TimePeriod == 1))
                            {
                                AfternoonTypeList.Add(item);
                            }
                        }
                    }));
                }
            }
        }
        #endregion
        #region 添加周
        /// <summary>
        /// 添加周
        /// </summary>
        /// <returns></returns>
        private Boolean AddWeek()
        {
            // Saves the current week (id, dates, grade, all morning and afternoon types) to the
            // server so it exists before a child record is added. Every edit command calls this
            // first when SourceType is 1 and Status is 0, and aborts the edit if it returns false.
            try
            {
                // OrderNum is the week's index in the visible WeekList, so it depends on the
                // selected year, and a selected week outside the visible list gives -1. The
                // request reuses weekInfo.Id, so the stored week keeps the id that types, goals
                // and activities already reference.
                AddTeachWeekModel requestModel = new AddTeachWeekModel()
                {
                    EndDate = weekInfo.EndDate,
                    GradeId = selectedGrade.Id,
                    Id = weekInfo.Id,
                    OrderNum = WeekList.IndexOf(SelectedWeek),
                    SemesterId = selectedWeek.SemesterId,
                    StartDate = weekInfo.StartDate,
                    WeekName = selectedWeek.WeekName,
                    SchoolId = ConfigBase.SchoolId,
                    ActivityTypeList = new List<ActivityTypeModel>(),
                    TeacherId = ConfigBase.UserId
                };
                // Morning types are sent before afternoon types in one list, each group in
                // on-screen order.
                if (MorningTypeList.Count > 0)
                {
                    foreach (var item in MorningTypeList)
                    {
                        requestModel.ActivityTypeList.Add(item);
                    }
                }
                if (AfternoonTypeList.Count > 0)
                {
                    foreach (var item in AfternoonTypeList)
                    {
                        requestModel.ActivityTypeList.Add(item);
                    }
                }
                AddTeachWeekHandler handle = new AddTeachWeekHandler();
                // The post is synchronous, so callers on the UI thread wait for it.
                HttpResponseModel hrm = handle.PostWithJWT(requestModel);
                if (hrm != null && hrm.ResponseStatus == 1)
                {
                    // A false answer returns false and leaves Status unchanged, so the next edit
                    // tries to store the week again.
                    var result = Convert.ToBoolean(hrm.Data);
                    if (result)
                    {
                        // Status 3 marks the week as stored, so the next edit skips AddWeek
                        // instead of creating the week a second time.
                        this.WeekInfo.Status = 3;
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            // Any failure, including an exception or a non-1 response status, counts as not added.
            return false;
        }
        #endregion
        #region 加载活动列表
        /// <summary>
        /// 加载活动列表
        /// </summary>
        private void LoadActivityList()
        {
            // Queries by the displayed week's id. It is called after an activity detail window
            // reports a deletion.
            GetActivityListHandler handler = new GetActivityListHandler(weekInfo.Id);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Reloads only the activities of the current week and redistributes them into the
                // existing type rows; goals, theme and type order are left untouched.
                List<IxroVo.ShareLibrary.Models.TeachManage.WeekActivityListModel> list = JsonHelper.ToObject<List<IxroVo.ShareLibrary.Models.TeachManage.WeekActivityListModel>>(result.Data.ToString());
                // Dispatcher.Invoke also works when, as from the delete handler, this method
                // already runs on the UI thread.
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    if (MorningTypeList.Count > 0)
                    {
                        foreach (var item in MorningTypeList)
                        {
                            if (list != null && list.Count > 0)
                            {
                                // Each type takes only the activities whose TypeId matches its Id;
                                // with an empty or null list every type is reset to empty buckets.
                                item.ResetDayPlan(list.Where(p => p.TypeId == item.Id).ToList());
                            }
                            else
                            {
                                item.ResetDayPlan(null);
                            }
                        }
                    }
                    if (AfternoonTypeList.Count > 0)
                    {
                        foreach (var item in AfternoonTypeList)
                        {
                            if (list != null && list.Count > 0)
                            {
                                item.ResetDayPlan(list.Where(p => p.TypeId == item.Id).ToList());
                            }
                            else
                            {
                                item.ResetDayPlan(null);
                            }
                        }
                    }
                }));
            }
        }
        #endregion
        #region 更改活动时间
        /// <summary>
        /// 更改活动时间
        /// </summary>
        /// <param name="weekActivityId">周活动id</param>
        /// <param name="typeId">活动类型id</param>
        /// <param name="activityDate">活动日期</param>
        /// <param name="isWholeWeek">是否整周活动</param>
        /// <returns></returns>
        private Boolean ChangeActivityDate(String weekActivityId, String typeId, DateTime activityDate, Boolean isWholeWeek)
        {
            // The request carries the activity id, the target type id, the target date and the
            // whole-week flag.
            UpdateActivityModel model = new UpdateActivityModel();
            model.ActivityDate = activityDate;
            model.ActivityTypeId = typeId;
            model.Id = weekActivityId;
            model.IsWholeWeek = isWholeWeek;
            UpdateActivityTimeHandler handler = new UpdateActivityTimeHandler();
            HttpResponseModel result = handler.PostWithJWT(model);
            // True only when the call succeeds, the status is 1 and Data converts to true; a null
            // response counts as failure.
            return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
        }
        #endregion
        #region 创建文档
        /// <summary>
        /// 创建文档
        /// </summary>
        /// <returns></returns>
        private XWPFDocument CreateDocument()
        {
            // The document starts empty. Everything below is appended in order: section settings,
            // title, then one table.
            XWPFDocument doc = new XWPFDocument();
            NPOI.OpenXmlFormats.Wordprocessing.CT_PageSz pageSzCopy = new NPOI.OpenXmlFormats.Wordprocessing.CT_PageSz();
            //设置横版文档
            pageSzCopy.orient = NPOI.OpenXmlFormats.Wordprocessing.ST_PageOrientation.landscape;
            // Page size in twentieths of a point: 16838 by 11906 is A4 in landscape, with 720
            // (half-inch) margins.
            pageSzCopy.w = (UInt32)16838;
            pageSzCopy.h = (UInt32)11906;
            // Margins use the same units as the page size. Header and footer distances and a zero
            // gutter are set explicitly.
            NPOI.OpenXmlFormats.Wordprocessing.CT_PageMar pageMarCopy = new NPOI.OpenXmlFormats.Wordprocessing.CT_PageMar();
            pageMarCopy.bottom = 720;
            pageMarCopy.left = (UInt32)720;
            pageMarCopy.right = (UInt32)720;
            pageMarCopy.top = 720;
            pageMarCopy.header = (UInt32)851;
            pageMarCopy.footer = (UInt32)992;
            pageMarCopy.gutter = (UInt32)0;
            NPOI.OpenXmlFormats.Wordprocessing.CT_SectPr m_SectPr = new NPOI.OpenXmlFormats.Wordprocessing.CT_SectPr();
            m_SectPr.pgSz = pageSzCopy;
            m_SectPr.pgMar = pageMarCopy;
            // Setting the section properties on the body applies the landscape page and the
            // margins to the whole document.
            doc.Document.body.sectPr = m_SectPr;
            //标题
            var paragraph = doc.CreateParagraph();
            paragraph.Alignment = NPOI.XWPF.UserModel.ParagraphAlignment.CENTER;
            var run = paragraph.CreateRun();
            run.FontFamily = "宋体";
            run.FontSize = 16;
            run.IsBold = true;
            // The title is selectedWeek's name, centred, bold and 16-point.
            run.SetText(selectedWeek.WeekName);
            //table
            var table = CreateTable(doc);
            //第一行
            Int32 currentIndex = 0;
            // Row 0 has nine cells; labels go in cells 0, 2, 5 and 6 and are merged at the end
            // into four spans.
            var row = table.GetRow(currentIndex);
            // CreateTable has already made row 0 with nine cells, so these indexes exist.
            var cell = row.GetCell(0);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "来源", true));
            cell = row.GetCell(2);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            // An empty string fills the cell when no source is selected.
            cell.SetParagraph(SetCellText(table, selectedSource != null ? selectedSource.DicName : string.Empty, false));
            cell = row.GetCell(5);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "时间", true));
            cell = row.GetCell(6);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            // This row uses selectedWeek's dates, while the on-screen PlanTime uses the dates of
            // the loaded week.
            cell.SetParagraph(SetCellText(table, string.Format("{0} 至 {1}", selectedWeek.StartDate.ToString("yyyy年MM月dd日"), selectedWeek.EndDate.ToString("yyyy年MM月dd日")), false));
            currentIndex++;
            //第二行（主题）
            if (!string.IsNullOrEmpty(ThemeName))
            {
                // Theme and goal rows are 500 high like row 0. The activity rows further down use
                // 1500.
                var newRow = CreateRow(table, 500);
                // The first merge leaves one cell at index 0, so the second range 1..7 covers
                // former columns 1 to 8, giving a label cell and one text cell across the row.
                MergeCell(table, currentIndex, currentIndex, 0, 1);
                // Example: the first merge makes cell 0 2322 wide, and the second sums seven
                // columns of 1866 into 13062, so the row still totals 15384.
                MergeCell(table, currentIndex, currentIndex, 1, 7);
                cell = newRow.GetCell(0);
                cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                cell.SetParagraph(SetCellText(table, "主题", true));
                cell = newRow.GetCell(1);
                cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                cell.SetParagraph(SetCellText(table, ThemeName, false, ParagraphAlignment.LEFT));
                currentIndex++;
            }
            //目标行
            if (GoalList.Count > 0)
            {
                foreach (var item in GoalList)
                {
                    var newRow = CreateRow(table, 500);
                    // Each goal gets a bold label cell with its name and a wide left-aligned cell
                    // with its description, built like the theme row.
                    MergeCell(table, currentIndex, currentIndex, 0, 1);
                    MergeCell(table, currentIndex, currentIndex, 1, 7);
                    cell = newRow.GetCell(0);
                    cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                    cell.SetParagraph(SetCellText(table, item.Name, true));
                    cell = newRow.GetCell(1);
                    cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                    cell.SetParagraph(SetCellText(table, item.Intro, false, ParagraphAlignment.LEFT));
                    currentIndex++;
                }
            }
            //期数周日期行
            var weekRow = CreateRow(table, 500);
            // Merging cells 0 and 1 shifts the day columns left, so cell 1 to 7 now hold Monday to
            // Sunday.
            MergeCell(table, currentIndex, currentIndex, 0, 1);
            // After the merge, cell 1 sits over column 2, the first day column of the activity
            // rows below, so the day headers line up with the activity cells.
            cell = weekRow.GetCell(1);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周一", true));
            cell = weekRow.GetCell(2);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周二", true));
            cell = weekRow.GetCell(3);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周三", true));
            cell = weekRow.GetCell(4);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周四", true));
            cell = weekRow.GetCell(5);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周五", true));
            cell = weekRow.GetCell(6);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周六", true));
            cell = weekRow.GetCell(7);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            cell.SetParagraph(SetCellText(table, "周日", true));
            currentIndex++;
            #region 上午计划
            //上午计划
            if (MorningTypeList.Count > 0)
            {
                // Remembered so that the first-column cells of all morning rows can be merged
                // vertically once every row exists.
                var morningStartIndex = currentIndex;
                foreach (var item in MorningTypeList)
                {
                    // Activity rows are 1500 high to leave room for several activity names per
                    // cell.
                    var newRow = CreateRow(table, 1500);
                    //合并周日期单元格
                    cell = newRow.GetCell(1);
                    cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                    // The time cell holds two lines, the type's start time and then its name.
                    cell.SetParagraph(SetCellText(table, new List<String>() { item.StartTime, item.TypeName }, false));
                    //非周日期单元格
                    if (item.IsMerge == 1)
                    {
                        // Example: a whole-week type merges cells 2 to 8 into one cell 13062 wide,
                        // and cell 2 then shows the WholeWeek bucket. The seven day buckets are
                        // not exported for that row.
                        MergeCell(table, currentIndex, currentIndex, 2, 8);
                        SetActivityNode(table, newRow, 2, item.WholeWeek);
                    }
                    else
                    {
                        // Column 2 is Monday and column 8 is Sunday, matching the day headers
                        // above.
                        SetActivityNode(table, newRow, 2, item.Monday);
                        SetActivityNode(table, newRow, 3, item.Tuesday);
                        SetActivityNode(table, newRow, 4, item.Wednesday);
                        SetActivityNode(table, newRow, 5, item.Thursday);
                        SetActivityNode(table, newRow, 6, item.Friday);
                        SetActivityNode(table, newRow, 7, item.Saturday);
                        SetActivityNode(table, newRow, 8, item.Sunday);
                    }
                    currentIndex++;
                }
                // Cell 0 of all morning rows is merged vertically into one "上午" cell; its text is
                // set on the first row after the merge.
                MergeCell(table, morningStartIndex, currentIndex - 1, 0, 0);
                row = table.GetRow(morningStartIndex);
                cell = row.GetCell(0);
                cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                cell.SetParagraph(SetCellText(table, "上午", true));
            }
            else
            {
                // With no morning types a single empty row still shows the label.
                var newRow = CreateRow(table, 1500);
                cell = newRow.GetCell(0);
                cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                cell.SetParagraph(SetCellText(table, "上午", true));
                currentIndex++;
            }
            #endregion
            #region 下午计划
            //下午计划
            if (AfternoonTypeList.Count > 0)
            {
                // Built like the morning block, except that the label is written before the
                // vertical merge rather than after. Both orders put the label in the top cell.
                var afterNoonStartIndex = currentIndex;
                foreach (var item in AfternoonTypeList)
                {
                    var newRow = CreateRow(table, 1500);
                    //合并周日期单元格
                    cell = newRow.GetCell(1);
                    cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                    cell.SetParagraph(SetCellText(table, new List<String>() { item.StartTime, item.TypeName }, false));
                    //非周日期单元格
                    if (item.IsMerge == 1)
                    {
                        MergeCell(table, currentIndex, currentIndex, 2, 8);
                        SetActivityNode(table, newRow, 2, item.WholeWeek);
                    }
                    else
                    {
                        SetActivityNode(table, newRow, 2, item.Monday);
                        SetActivityNode(table, newRow, 3, item.Tuesday);
                        SetActivityNode(table, newRow, 4, item.Wednesday);
                        SetActivityNode(table, newRow, 5, item.Thursday);
                        SetActivityNode(table, newRow, 6, item.Friday);
                        SetActivityNode(table, newRow, 7, item.Saturday);
                        SetActivityNode(table, newRow, 8, item.Sunday);
                    }
                    currentIndex++;
                }
                row = table.GetRow(afterNoonStartIndex);
                cell = row.GetCell(0);
                cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                cell.SetParagraph(SetCellText(table, "下午", true));
                MergeCell(table, afterNoonStartIndex, currentIndex - 1, 0, 0);
            }
            else
            {
                // With no afternoon types, a single labelled row ends the table. currentIndex is
                // not advanced here because no row follows.
                var newRow = CreateRow(table, 1500);
                cell = newRow.GetCell(0);
                cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
                cell.SetParagraph(SetCellText(table, "下午", true));
            }
            #endregion
            //合并最开头的单元格
            MergeCell(table, 0, 0, 0, 1);
            // Example: row 0's nine columns become 来源, source name, 时间 and dates, 2322, 5598, 1866
            // and 5598 wide. After merging 0..1 the source name sits at index 1, and after merging
            // 1..3 the dates sit at index 3, which is why the later ranges use shifted indexes.
            MergeCell(table, 0, 0, 1, 3);
            MergeCell(table, 0, 0, 3, 5);
            return doc;
        }
        /// <summary>
        /// 设置活动方格
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="cellIndex"></param>
        /// <param name="dayPlan"></param>
        private void SetActivityNode(XWPFTable table, XWPFTableRow row, int cellIndex, DayPlanModel dayPlan)
        {
            // Each day cell lists the names of the activities in its bucket, one per line and
            // left-aligned.
            var cell = row.GetCell(cellIndex);
            cell.SetVerticalAlignment(NPOI.XWPF.UserModel.XWPFTableCell.XWPFVertAlign.CENTER);
            List<String> actNames = new List<string>();
            // An empty bucket gives an empty name list, so the paragraph gets no runs at all.
            if (dayPlan.ActivityList.Count > 0)
            {
                actNames = dayPlan.ActivityList.Select(p => p.ActivityName).ToList<String>();
            }
            cell.SetParagraph(SetCellText(table, actNames, false, ParagraphAlignment.LEFT));
        }
        #region 创建Table
        /// <summary>
        /// 创建Table
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private XWPFTable CreateTable(XWPFDocument doc)
        {
            var table = doc.CreateTable();
            // Column widths in twentieths of a point: two of 1161 and seven of 1866 give 15384,
            // the landscape A4 width less both margins.
            table.StyleID = "a3";
            // Inner cell margins of 100 on all four sides.
            table.SetCellMargins(100, 100, 100, 100);
            table.SetColumnWidth(0, 1161);
            table.SetColumnWidth(1, 1161);
            table.SetColumnWidth(2, 1866);
            table.SetColumnWidth(3, 1866);
            table.SetColumnWidth(4, 1866);
            table.SetColumnWidth(5, 1866);
            table.SetColumnWidth(6, 1866);
            table.SetColumnWidth(7, 1866);
            table.SetColumnWidth(8, 1866);
            //设置首行
            var firstRow = table.GetRow(0);
            firstRow.Height = 500;
            // Widths are set on each cell as well as on each column, because MergeCell reads these
            // cell widths back when it adds up merged spans.
            SetCellWidth(firstRow.GetCell(0), "1161");
            // A new table has a single cell in row 0; eight more are added so every row has nine
            // columns, which CreateRow then copies.
            SetCellWidth(firstRow.AddNewTableCell(), "1161");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            SetCellWidth(firstRow.AddNewTableCell(), "1866");
            return table;
        }
        /// <summary>
        /// 创建行
        /// </summary>
        /// <param name="table"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private XWPFTableRow CreateRow(XWPFTable table, int height)
        {
            // The new row is appended after the last row, and its nine cells get the same widths
            // as row 0.
            var row = table.CreateRow();
            row.Height = height;
            SetCellWidth(row.GetCell(0), "1161");
            SetCellWidth(row.GetCell(1), "1161");
            SetCellWidth(row.GetCell(2), "1866");
            SetCellWidth(row.GetCell(3), "1866");
            SetCellWidth(row.GetCell(4), "1866");
            SetCellWidth(row.GetCell(5), "1866");
            SetCellWidth(row.GetCell(6), "1866");
            SetCellWidth(row.GetCell(7), "1866");
            SetCellWidth(row.GetCell(8), "1866");
            return row;
        }
        /// <summary>
        /// 设置单元格宽度
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="w"></param>
        private void SetCellWidth(XWPFTableCell cell, String w)
        {
            var ctTcCopy = cell.GetCTTc();
            // A cell without properties gets a new tcPr first, so the width has somewhere to
            // attach.
            if (ctTcCopy.tcPr == null)
                ctTcCopy.AddNewTcPr();
            NPOI.OpenXmlFormats.Wordprocessing.CT_TblWidth width = new NPOI.OpenXmlFormats.Wordprocessing.CT_TblWidth();
            width.w = w;
            // Type dxa makes the value an absolute width in twentieths of a point rather than a
            // percentage.
            width.type = NPOI.OpenXmlFormats.Wordprocessing.ST_TblWidth.dxa;
            cell.GetCTTc().tcPr.tcW = width;
        }
        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="table"></param>
        /// <param name="startRowIndex"></param>
        /// <param name="endRowIndex"></param>
        /// <param name="startCellIndex"></param>
        /// <param name="endCellIndex"></param>
        private void MergeCell(XWPFTable table, Int32 startRowIndex, Int32 endRowIndex, Int32 startCellIndex, Int32 endCellIndex)
        {
            XWPFTableRow startRow = table.GetRow(startRowIndex);
            XWPFTableRow endRow = table.GetRow(endRowIndex);

            // The horizontal part runs only when the range covers more than one column. The width
            // sum is read from the start row alone.
            if (startCellIndex != endCellIndex)
            {
                Int32 width = 0;
                for (int i = startCellIndex; i <= endCellIndex; i++)
                {
                    // The merged cell's width is the sum of the cells it replaces, e.g. 1161 +
                    // 1161 = 2322; every cell must already have a width set by SetCellWidth or the
                    // parse fails.
                    width += Int32.Parse(startRow.GetCell(i).GetCTTc().tcPr.tcW.w);
                }
                // Example: MergeCell(table, r, r, 2, 8) sums seven widths of 1866 into 13062,
                // merges cells 2 to 8 of row r, and gives the remaining cell 2 that width.
                for (int i = startRowIndex; i <= endRowIndex; i++)
                {
                    table.GetRow(i).MergeCells(startCellIndex, endCellIndex);
                    SetCellWidth(table.GetRow(i).GetCell(startCellIndex), width.ToString());
                }
            }
            // The vertical part. Example: MergeCell(table, 5, 7, 0, 0) marks row 5's cell 0 as
            // restart and the cell 0 of rows 6 and 7 as continue.
            if (startRowIndex != endRowIndex)
            {
                // A vertical merge marks the top cell restart and every lower cell continue; the
                // lower cells keep their own content.
                SetMergeRow(startRow.GetCell(startCellIndex), NPOI.OpenXmlFormats.Wordprocessing.ST_Merge.restart);
                for (int j = startRowIndex + 1; j <= endRowIndex; j++)
                {
                    SetMergeRow(table.GetRow(j).GetCell(startCellIndex), NPOI.OpenXmlFormats.Wordprocessing.ST_Merge.@continue);
                }
            }
        }
        /// <summary>
        /// 设置列合并
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="merge"></param>
        private void SetMergeRow(XWPFTableCell cell, NPOI.OpenXmlFormats.Wordprocessing.ST_Merge merge)
        {
            var ctTcCopy = cell.GetCTTc();
            if (ctTcCopy.tcPr == null)
                ctTcCopy.AddNewTcPr();
            // Adds a new vMerge element to the cell's properties and sets its value.
            var vm = cell.GetCTTc().tcPr.AddNewVMerge();
            vm.val = merge;
        }
        #endregion
        #region 单元格文本
        /// <summary>
        /// 单元格文本
        /// </summary>
        /// <param name="table"></param>
        /// <param name="setText"></param>
        /// <param name="isBold"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static XWPFParagraph SetCellText(XWPFTable table, List<String> setText, Boolean isBold, ParagraphAlignment alignment = ParagraphAlignment.CENTER)
        {
            // The paragraph is created with its own empty CT_P against the table's body. It is
            // returned for the caller to place into a cell with SetParagraph.
            XWPFParagraph cellParagraphCopy = new XWPFParagraph(new NPOI.OpenXmlFormats.Wordprocessing.CT_P(), table.Body);
            cellParagraphCopy.Alignment = alignment;
            cellParagraphCopy.VerticalAlignment = NPOI.XWPF.UserModel.TextAlignment.CENTER;
            cellParagraphCopy.IsWordWrapped = true;
            // Example: ["08:30", "Reading"] gives two runs, and the first is followed by a line
            // break, so the time and the name appear on separate lines.
            foreach (var item in setText)
            {
                XWPFRun cellRunCopy = cellParagraphCopy.CreateRun();
                cellRunCopy.SetText(item);
                cellRunCopy.FontSize = 12;
                cellRunCopy.IsBold = isBold;
                cellRunCopy.SetFontFamily("宋体", NPOI.XWPF.UserModel.FontCharRange.None);
                // A line break follows every item except the last; IndexOf finds the first match,
                // so a repeated name earlier in the list also gets a break.
                if (setText.IndexOf(item) < (setText.Count - 1))
                {
                    cellRunCopy.AddBreak(NPOI.XWPF.UserModel.BreakType.TEXTWRAPPING);
                }
            }
            return cellParagraphCopy;
        }
        /// <summary>
        /// 单元格文本
        /// </summary>
        /// <param name="table"></param>
        /// <param name="setText"></param>
        /// <param name="isBold"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static XWPFParagraph SetCellText(XWPFTable table, String setText, Boolean isBold, ParagraphAlignment alignment = ParagraphAlignment.CENTER)
        {
            // Single-run variant used for labels and plain values. Alignment defaults to centred.
            XWPFParagraph cellParagraphCopy = new XWPFParagraph(new NPOI.OpenXmlFormats.Wordprocessing.CT_P(), table.Body);
            cellParagraphCopy.Alignment = alignment;
            cellParagraphCopy.VerticalAlignment = NPOI.XWPF.UserModel.TextAlignment.CENTER;
            cellParagraphCopy.IsWordWrapped = true;
            XWPFRun cellRunCopy = cellParagraphCopy.CreateRun();
            cellRunCopy.SetText(setText);
            cellRunCopy.FontSize = 12;
            cellRunCopy.IsBold = isBold;
            cellRunCopy.SetFontFamily("宋体", NPOI.XWPF.UserModel.FontCharRange.None);
            return cellParagraphCopy;
        }
        #endregion
        #endregion
        #region 展示布局变更
        /// <summary>
        /// 展示布局变更
        /// </summary>
        private void ChangeLayout()
        {
            if (isWeekShow)//展示周布局
            {
                // The week list scales from 1 to 2 over 200 ms and is hidden only once the
                // animation completes, then the plan is shown; the reverse shows the list at once
                // and scales it back to 1. RenderTransform must be a ScaleTransform.
                DoubleAnimation animation = new DoubleAnimation(1, 2, TimeSpan.FromMilliseconds(200));
                animation.Completed += (s, ee) =>
                {
                    // Runs only when the scale-up finishes, so the list stays visible during the
                    // 200 ms.
                    ucPlanList.svWeekList.Visibility = Visibility.Hidden;
                    ucPlanList.svWeekPlan.Visibility = Visibility.Visible;
                };
                // Both axes get the same animation, so the list grows evenly from scale 1 to 2.
                ucPlanList.svWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                ucPlanList.svWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                // isWeekShow records which view is now visible, so every call toggles between the
                // two.
                isWeekShow = false;
            }
            else//展示周计划布局
            {
                // The plan is hidden at once, before the scale-down starts.
                ucPlanList.svWeekPlan.Visibility = Visibility.Hidden;
                ucPlanList.svWeekList.Visibility = Visibility.Visible;
                DoubleAnimation animation = new DoubleAnimation(2, 1, TimeSpan.FromMilliseconds(200));
                ucPlanList.svWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                ucPlanList.svWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                isWeekShow = true;
            }
        }
        #endregion
        #region 设置来类型
        /// <summary>
        /// 设置来源类型
        /// </summary>
        private void SetSourceType()
        {
            // Tag "3" means the class teacher's own source: class 0 when a real class is selected,
            // grade default 1 otherwise; any other tag gives 2. With no source selected SourceType
            // is left unchanged.
            if (selectedSource != null && selectedSource.Tag != "3")
            {
                // Example: a source whose Tag is not "3" gives 2. Tag "3" with a class whose Id is
                // set gives 0, and with the grade-default entry it gives 1.
                SourceType = 2;
            }
            else if (selectedSource != null && selectedSource.Tag == "3")
            {
                if (selectedClass != null && !string.IsNullOrEmpty(selectedClass.Id))//是班级
                {
                    SourceType = 0;
                }
                else
                {
                    SourceType = 1;
                }
            }
        }
        #endregion
        #endregion
    }
}
