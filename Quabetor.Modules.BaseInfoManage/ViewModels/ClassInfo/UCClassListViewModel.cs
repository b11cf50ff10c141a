/*
 * Drives a list of classes filtered by year and grade. When the loaded command first fires, it
 * keeps the control, finds its progress bar and hooks the two filter drop-downs. It then loads
 * years, then the grades for the selected year, then the classes for the selected year and grade.
 * Each load makes a blocking HTTP call on a background task and marshals the result to the
 * control's dispatcher before it touches the bound collections. Commands rename, delete, add,
 * select and export classes; renames and deletes post to the server and report the outcome in
 * message boxes, while adds, deletes and filter changes reload the list. Most commands use the
 * stored control, so they need the loaded command to have run first.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using IxroVo.ShareLibrary.Views.ReportView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.Modules.BaseInfoManage.Views.ClassInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.ClassInfo
{
    /// <summary>
    /// 班级列表 ViewModel
    /// </summary>
    public class UCClassListViewModel : ViewModelBase
    {
        /// <summary>
        /// 班级列表 UserControl
        /// </summary>
        private UCClassList ucClassList;

        /// <summary>
        /// 进度条
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        
        /// <summary>
        /// 模板窗口
        /// </summary>
        private TemplateWindow templateWindow;

        /// <summary>
        /// 班级列表
        /// </summary>
        private ObservableCollection<ClassListModel> classList;
        /// <summary>
        /// Created on first read and never replaced, so bindings keep the same instance;
        /// LoadClassList clears and refills it rather than assigning a new collection.
        /// </summary>
        public ObservableCollection<ClassListModel> ClassList
        {
            get
            {
                if (classList == null)
                {
                    classList = new ObservableCollection<ClassListModel>();
                }
                return classList;
            }
        }
        /// <summary>
        /// Set to true only at the very end of the LoadData chain, on the UI thread; until then a
        /// repeated loaded command runs the whole setup again.
        /// </summary>
        private bool isLoaded;

        #region 筛选条件
        ///<summary>
        ///年份列表
        ///</summary>
        private ObservableCollection<DicModel> yearList;
        /// <summary>
        /// Filled once by LoadYearList, which appends without clearing.
        /// </summary>
        public ObservableCollection<DicModel> YearList
        {
            get
            {
                if (yearList == null)
                {
                    yearList = new ObservableCollection<DicModel>();
                }
                return yearList;
            }
        }
        ///<summary>
        ///选择的年份
        ///</summary>
        private DicModel selectedYear;
        /// <summary>
        /// Written by the year combo box binding and by LoadYearList, and read from background
        /// tasks by LoadGradeList and LoadClassList; the drop-down close handler compares it by
        /// reference with the value snapshotted on open.
        /// </summary>
        public DicModel SelectedYear
        {
            get { return selectedYear; }
            set
            {
                selectedYear = value;
                RaisePropertyChanged("SelectedYear");
            }
        }
        ///<summary>
        ///年级列表
        ///</summary>
        private ObservableCollection<DicModel> gradeList;
        /// <summary>
        /// Cleared and refilled by LoadGradeList each time the year changes or the grade dialog
        /// reports a change.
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
        ///<summary>
        ///选择的年级
        ///</summary>
        private DicModel selectedGrade;
        /// <summary>
        /// Reset to the first grade on every grade reload, so changing the year never keeps the old
        /// grade.
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }
        #endregion

        /// <summary>
        /// 全选状态
        /// </summary>
        private bool allSelected;
        /// <summary>
        /// Header check-box state; pushed down to rows by AllSelectedCommand, recomputed from rows
        /// by SelectCommand, and reset to false after each class reload.
        /// </summary>
        public bool AllSelected
        {
            get { return allSelected; }
            set
            {
                allSelected = value;
                RaisePropertyChanged("AllSelected");
            }
        }

        /// <summary>
        /// 控件加载完成 命令
        /// </summary>
        public ICommand UCClassListLoadedCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand; the parameter must be the
                // UCClassList itself, because it is cast directly and stored for every later
                // dispatcher and owner-window call.
                return new RelayCommand<object>(x =>
                {
                    if (!isLoaded)
                    {
                        ucClassList = (UCClassList)x;
                        // The progress bar is looked up by name in the control, so its x:Name must
                        // stay "ixrovoProgressBar".
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucClassList.FindName("ixrovoProgressBar");
                        // Each open/close pair snapshots the selection on open and reloads only if
                        // the selection differs on close, so opening a drop-down and picking the
                        // same item costs no request.
                        ucClassList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucClassList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        ucClassList.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        ucClassList.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;
                       
                        // LoadData only hides the progress bar when its chain ends; it does not
                        // show the bar itself.
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 全选 命令
        /// </summary>
        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Copies the header state into every row; for example, checking the header
                    // with three rows sets all three IsSelected to true.
                    foreach (ClassListModel p in ClassList)
                    {
                        p.IsSelected = AllSelected;
                    }
                });
            }
        }

        /// <summary>
        /// 选择 命令
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The header becomes checked only when every row is selected; with rows true,
                    // true, false it becomes false, and with an empty list All returns true, so it
                    // becomes checked.
                    AllSelected = ClassList.All(p => p.IsSelected);
                });
            }
        }

        /// <summary>
        /// 修改 命令
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is the row's model; the rename is written back into this same
                    // instance on success.
                    ClassListModel model = (ClassListModel)x;
                    // The dialog is pre-filled with the current class name.
                    UpdateNameWindow updateWindow = new UpdateNameWindow("班级名称", model.ClassName, false);
                    updateWindow.Owner = Window.GetWindow(ucClassList);
                    if (updateWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        // The request body carries the class id, the new name from the dialog and
                        // the currently selected year's id.
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("classId", model.ClassId);
                        dic.Add("className", updateWindow.InputContent);
                        dic.Add("yearId", selectedYear.Id);

                        UpdateClassNameHandler updateHandler = new UpdateClassNameHandler();
                        // The callback is queued onto the control's dispatcher with BeginInvoke,
                        // because it touches the progress bar, the row model and message boxes.
                        updateHandler.PostWithJWTAsync(dic, result =>
                        {
                            ucClassList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // The response data is parsed as the add-class status enum;
                                    // only 添加成功 counts as success, and then just the local row's
                                    // name changes, with no list reload.
                                    E_AddClass_Status status = JsonHelper.ToObject<E_AddClass_Status>(result.Data.ToString());
                                    if (status == E_AddClass_Status.添加成功)
                                    {
                                        model.ClassName = updateWindow.InputContent;
                                    }
                                    else if (status == E_AddClass_Status.名称重复)
                                    {
                                        // A duplicate name leaves the row unchanged and only
                                        // informs the user.
                                        IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "班级名称重复");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "修改失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "修改失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 删除 命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The password dialog must be confirmed before any check or request;
                    // cancelling it does nothing.
                    PasswordWindow passWindow = new PasswordWindow();
                    passWindow.Owner = Window.GetWindow(ucClassList);
                    if (passWindow.ShowDialog().Value)
                    {
                        ClassListModel model = (ClassListModel)x;
                        // Only the class with the highest OrderNum among rows of the same
                        // GradeName may be deleted; with OrderNums 1, 2, 3 in one grade, only the
                        // row with 3 passes, and 1 or 2 gets the warning below.
                        if (model.OrderNum == ClassList.Where(p => p.GradeName == model.GradeName).OrderByDescending(p => p.OrderNum).First().OrderNum)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            // The delete request sends the class id and the configured user id.
                            PubDelModel delModel = new PubDelModel();
                            delModel.Id = model.ClassId;
                            delModel.UserId = ConfigBase.UserId;

                            DelClassHandler delHandler = new DelClassHandler();
                            delHandler.PostWithJWTAsync(delModel, result =>
                            {
                                ucClassList.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                    {
                                        // The response data is read as a boolean; false means the
                                        // server refused the delete.
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            // The list reload runs on a background task with no
                                            // progress bar, and the success message appears at
                                            // once, possibly before the reload finishes.
                                            Task.Factory.StartNew(LoadClassList);
                                            IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "删除成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "删除失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "删除失败");
                                    }
                                }));
                            });
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "只能从本年级最后一个班级开始删除！");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 新增班级 命令
        /// </summary>
        public ICommand CrateClassCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The add dialog receives the current filter selections, so a new class
                    // defaults to the year and grade being viewed.
                    AddClassWindow window = new AddClassWindow(selectedYear, selectedGrade);
                    window.Owner = Window.GetWindow(ucClassList);
                    if (window.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        // After a confirmed add, the list for the current filters is reloaded, and
                        // the bar is hidden in a continuation that runs whether or not the reload
                        // succeeded.
                        Task.Factory.StartNew(LoadClassList)
                            .ContinueWith(t =>
                                ucClassList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                })));
                    }
                });
            }
        }

        /// <summary>
        /// 年级管理 命令
        /// </summary>
        public ICommand GradeManageCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    UCGradeList uCGradeList = new UCGradeList();
                    // Whenever the grade dialog reports a change, grades are reloaded for the
                    // selected year, and then classes for the grade that reload picks, which is
                    // the first one.
                    uCGradeList.GradeChanged += (sender) =>
                    {
                        Task.Factory.StartNew(LoadGradeList)
                                    .ContinueWith(t => LoadClassList());
                    };
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "年级管理";
                    templateWindow.Owner = Window.GetWindow(ucClassList);
                    templateWindow.AddChild(uCGradeList);
                    // The dialog is modal, but the GradeChanged handler can fire while it is still
                    // open, so the list can refresh behind it.
                    templateWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 导出班级 命令
        /// </summary>
        public ICommand ExportClassCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // All three export commands refuse to open a report window unless at least one
                    // row is selected.
                    if (ClassList.Where(p => p.IsSelected).Count() <= 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "请选择班级");
                        return;
                    }

                    ReportWinow win = new ReportWinow();
                    win.Title = "导出班级报表";
                    win.Owner = Window.GetWindow(ucClassList);
                    // The window is shown before the report is filled.
                    win.Show();
                    // The class report takes the selected year's display name plus the selected
                    // row models, while the student and teacher reports take only class ids.
                    win.ShowClassReport(SelectedYear.DicName, ClassList.Where(p => p.IsSelected).ToList());
                });
            }
        }

        /// <summary>
        /// 导出学生 命令
        /// </summary>
        public ICommand ExportStudentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (ClassList.Where(p => p.IsSelected).Count() <= 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "请选择班级");
                        return;
                    }

                    ReportWinow win = new ReportWinow();
                    win.Title = "导出学生报表";
                    win.Owner = Window.GetWindow(ucClassList);
                    win.Show();
                    // Passes the ids of the selected rows in list order.
                    win.ShowStudentReport(ClassList.Where(p => p.IsSelected).Select(p => p.ClassId).ToList());
                });
            }
        }

        /// <summary>
        /// 导出教师 命令
        /// </summary>
        public ICommand ExportTeacherCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (ClassList.Where(p => p.IsSelected).Count() <= 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucClassList), "请选择班级");
                        return;
                    }

                    ReportWinow win = new ReportWinow();
                    win.Title = "导出教师报表";
                    win.Owner = Window.GetWindow(ucClassList);
                    win.Show();
                    // Same selection rule as the student export, but the result goes to the
                    // class-teacher report.
                    win.ShowClassTeacherReport(ClassList.Where(p => p.IsSelected).Select(p => p.ClassId).ToList());
                });
            }
        }

        /// <summary>
        /// 下拉菜单选择年级 打开事件
        /// </summary>
        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshots the grade at the moment the list opens, for comparison when it closes.
            grade = selectedGrade;
        }

        /// <summary>
        /// 下拉菜单选择年级 关闭事件
        /// </summary>
        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // Reference comparison: picking a different DicModel triggers a reload, while
            // reselecting the same instance or dismissing the list does not.
            if (selectedGrade != grade)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;

                Task.Factory.StartNew(LoadClassList)
                    .ContinueWith(t => ucClassList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    })));
            }
        }

        /// <summary>
        /// 下拉列表选择年级 开始时的值
        /// </summary>
        private DicModel grade;
        /// <summary>
        /// 下拉列表选择年份 开始时的值
        /// </summary>
        private DicModel year;

        /// <summary>
        /// 下拉菜单选择年份 打开事件
        /// </summary>
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshots the year at the moment the list opens.
            year = selectedYear;
        }

        /// <summary>
        /// 下拉菜单选择年份 关闭事件
        /// </summary>
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A year change must reload grades before classes, because the grade list depends on
            // the year and LoadClassList reads the grade that LoadGradeList selects.
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;

                Task.Factory.StartNew(LoadGradeList)
                    .ContinueWith(t => LoadClassList())
                    .ContinueWith(t => ucClassList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    })));
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // The order is years, then grades, then classes, because each step reads the selection
            // the previous one set; a continuation runs even if the step before it faulted.
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadGradeList(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadClassList(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => ucClassList.Dispatcher.Invoke(new Action(() =>
                {
                    // The last continuation takes no token, so it runs once the chain ends,
                    // however it ends, and marks setup complete.
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                })));
        }

        /// <summary>
        /// 加载年份列表
        /// </summary>
        private void LoadYearList()
        {
            // Years are requested for the configured school.
            GetYearListForFilterHandler yearHandler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            // A blocking call, which is acceptable only because this runs on a background task.
            HttpResponseModel yearResult = yearHandler.GetWithJWT();
            if (yearResult != null && yearResult.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                // Invoke is synchronous, so SelectedYear is set before this method returns and
                // before LoadGradeList reads it.
                ucClassList.Dispatcher.Invoke(new Action(() =>
                {
                    List<DicModel> yearList = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());
                    foreach (DicModel year in yearList)
                    {
                        YearList.Add(year);
                    }
                    if (yearList != null && yearList.Count > 0)
                    {
                        // The configured current year is preferred when the server returned it;
                        // for example, years with ids A and B and a current id of B select B,
                        // while a current id of C selects A, the first entry.
                        if (yearList.Any(p => p.Id == ConfigBase.CurrentYearId))
                        {
                            SelectedYear = yearList.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);
                        }
                        else
                        {
                            SelectedYear = yearList.FirstOrDefault();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // With no selected year, an empty string is sent as the year id.
            GetGradeListForFilterHandler gradeHandler = new GetGradeListForFilterHandler(selectedYear != null ? selectedYear.Id : string.Empty, true);
            HttpResponseModel result = gradeHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ucClassList.Dispatcher.Invoke(new Action(() =>
                {
                    List<DicModel> yearList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    // Cleared first because this method reruns on every year change and after
                    // grade management.
                    GradeList.Clear();
                    foreach (DicModel year in yearList)
                    {
                        GradeList.Add(year);
                    }
                    if (yearList != null && yearList.Count > 0)
                    {
                        // Always selects the first grade returned, discarding any earlier grade
                        // selection.
                        SelectedGrade = yearList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            // If no year or grade is available, for example when the server returned no years, the
            // list is left as it is and no request is made.
            if (selectedYear == null || selectedGrade == null)
            {
                return;
            }
            // Classes are fetched for the selected year and grade pair.
            GetClassListHandler classHandler = new GetClassListHandler(selectedYear.Id, selectedGrade.Id);
            HttpResponseModel result = classHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ucClassList.Dispatcher.Invoke(new Action(() =>
                {
                    List<ClassListModel> classList = JsonHelper.ToObject<List<ClassListModel>>(result.Data.ToString());
                    ClassList.Clear();
                    foreach (ClassListModel classModel in classList)
                    {
                        ClassList.Add(classModel);
                    }
                    // Freshly loaded rows are treated as unselected, so the header check box is
                    // cleared to match.
                    AllSelected = false;
                }));
            }
        }
    }
}
