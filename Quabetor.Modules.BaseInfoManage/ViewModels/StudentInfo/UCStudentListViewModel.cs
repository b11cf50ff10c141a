/*
 * A WPF view model for a student list page. It keeps the year, class and status filter lists, the
 * student rows and the selection state, and it exposes commands that open dialogs and then post
 * class changes, graduations, withdrawals and restorations through HTTP handlers. The loaded
 * command captures the view, hooks the three filter ComboBoxes and calls LoadData, which loads
 * years, classes, statuses and students one after another on background tasks. Each loader calls
 * the server off the UI thread and then updates the bound collections through the view's
 * Dispatcher. A filter change is found by saving the selection when a drop-down opens and
 * comparing it when the drop-down closes.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentInfo;
using Quabetor.Modules.BaseInfoManage.Views.StudentInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.StudentInfo
{
    /// <summary>
    /// Worker threads and the UI thread share state here: background loaders read selectedYear,
    /// selectedClass, selectedStatus and searchKey directly, while the dispatcher callbacks write
    /// them.
    /// </summary>
    public class UCStudentListViewModel : ViewModelBase
    {
        #region 字段属性

        /// <summary>
        /// Set by the loaded command. Every Dispatcher call, owner-window lookup and sub-window
        /// open goes through this field, so no other command can run before that command has set
        /// it.
        /// </summary>
        private UCStudentList ucStudentList = null;

        /// <summary>
        /// Found by name in the view. It is shown before each server operation and hidden in that
        /// operation's last continuation on the UI thread.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;
        /// <summary>
        /// Hosts the dialogs opened by the add and batch commands. The child's Closed handler
        /// closes whatever window this field refers to when the event fires.
        /// </summary>
        private TemplateWindow templateWindow = null;
        /// <summary>
        /// Set to true only in LoadData's final continuation, so the guard in the loaded command
        /// works only after the first full load chain has finished.
        /// </summary>
        private bool isLoaded = false;

        private ObservableCollection<StudentListModel> studentList;
        /// <summary>
        /// 学生列表
        /// </summary>
        public ObservableCollection<StudentListModel> StudentList
        {
            get
            {
                // Created lazily and never reassigned. Loaders clear and refill this same
                // instance, so bindings to it stay valid across reloads.
                if (studentList == null)
                {
                    studentList = new ObservableCollection<StudentListModel>();
                }
                return studentList;
            }
        }

        private ObservableCollection<DicModel> yearList;
        /// <summary>
        /// 年份列表
        /// </summary>
        public ObservableCollection<DicModel> YearList
        {
            get
            {
                // YearList is only appended to, from LoadYearList. It is never cleared.
                if (yearList == null)
                {
                    yearList = new ObservableCollection<DicModel>();
                }
                return yearList;
            }
        }

        private DicModel selectedYear;
        /// <summary>
        /// 选择的年份
        /// </summary>
        public DicModel SelectedYear
        {
            get
            {
                return selectedYear;
            }
            set
            {
                // The setter only notifies. Reloading on a year change is driven by
                // CBoxYear_DropDownClosed, not by this property.
                selectedYear = value;
                RaisePropertyChanged("SelectedYear");
            }
        }

        private ObservableCollection<DicModel> classList;
        /// <summary>
        /// 班级列表
        /// </summary>
        public ObservableCollection<DicModel> ClassList
        {
            get
            {
                if (classList == null)
                {
                    classList = new ObservableCollection<DicModel>();
                }
                return classList;
            }
        }

        private DicModel selectedClass;
        /// <summary>
        /// 选择的班级
        /// </summary>
        public DicModel SelectedClass
        {
            get
            {
                return selectedClass;
            }
            set
            {
                // Also written by LoadClassList, which selects the first class of a newly loaded
                // year. LoadStudentList then reads that class.
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }

        private bool allSelected = false;
        /// <summary>
        /// 全选
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return allSelected;
            }
            set
            {
                // Bound to the select-all box. SelectCommand recomputes it, and LoadStudentList
                // resets it to false after each reload.
                allSelected = value;
                RaisePropertyChanged("AllSelected");
            }
        }

        private string searchKey = string.Empty;
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchKey
        {
            get
            {
                return searchKey;
            }
            set
            {
                searchKey = value;
                //搜索框清空时重载数据
                RaisePropertyChanged("SearchKey");
                // Only a cleared box (empty or whitespace) reloads at once, so the full list
                // returns. Non-empty text waits for SearchCommand.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The load runs on a worker thread. ContinueWith runs even when the load task
                    // faults, so the bar is hidden on the UI thread in either case.
                    Task.Factory.StartNew(LoadStudentList).ContinueWith((t) =>
                    {
                        ucStudentList.Dispatcher.Invoke((Action)(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
                }
            }
        }

        private int totalCount;
        /// <summary>
        /// 共计多少个学生
        /// </summary>
        public int TotalCount
        {
            // Set only in LoadStudentList. Rows removed locally after a class change do not change
            // it until the next reload.
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        private ObservableCollection<DicModel> statusList;
        /// <summary>
        /// 学生状态列表
        /// </summary>
        public ObservableCollection<DicModel> StatusList
        {
            get
            {
                if (statusList == null)
                {
                    statusList = new ObservableCollection<DicModel>();
                }
                return statusList;
            }
        }

        private DicModel selectedStatus;
        /// <summary>
        /// 选择学生状态
        /// </summary>
        public DicModel SelectedStatus
        {
            get
            {
                return selectedStatus;
            }
            set
            {
                selectedStatus = value;
                RaisePropertyChanged("SelectedStatus");
            }
        }

        //记录combobox的值变换前
        private DicModel oldClass;
        /// <summary>
        /// These play the same role as oldClass for the year and status drop-downs. Comparisons are
        /// by reference, so reselecting the same DicModel instance causes no reload.
        /// </summary>
        private DicModel year;
        private DicModel status;
        #endregion

        #region 命令
        /// <summary>
        /// 菜单界面Load命令
        /// </summary>
        public ICommand UCStudentListLoadedCommand
        {
            get
            {
                // The command parameter is the view itself. The cast to UCStudentList throws
                // InvalidCastException if any other object is passed.
                return new RelayCommand<Object>((x) =>
                {
                    if (!isLoaded)
                    {
                        ucStudentList = (UCStudentList)x;
                        // FindName returns null when no element has this name.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucStudentList.FindName("ixrovoProgressBar");
                        //监听ComboBox状态
                        ucStudentList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        // The opened handlers save the current selection and the closed handlers
                        // reload only when it changed. Opening and closing a drop-down without
                        // picking anything sends no request.
                        ucStudentList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        ucStudentList.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                        ucStudentList.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;
                        ucStudentList.cBoxStatus.DropDownOpened += CBoxStatus_DropDownOpened;
                        ucStudentList.cBoxStatus.DropDownClosed += CBoxStatus_DropDownClosed;
                        // This must come after the view and the bar are captured, because LoadData
                        // shows the bar first and every loader dispatches through ucStudentList.
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //循环赋值
                    foreach (StudentListModel p in StudentList)
                    {
                        //只有正常状态的才可以全选
                        if (p.Status == E_Student_Status.正常)
                        {
                            // Rows in other states keep their IsSelected. For example, with rows
                            // [正常, 正常, other] and AllSelected true, only the first two become
                            // selected.
                            p.IsSelected = AllSelected;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 单选命令（针对全选情况，赋值全选值）
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    // All covers every row, including non-正常 ones. With two selected 正常 rows and
                    // one unselected other row, the result is false. On an empty list, All returns
                    // true.
                    AllSelected = StudentList.All(p => p.IsSelected);
                }, (x) =>
                {
                    // CanExecute disables the command for a null parameter or a non-正常 row, so
                    // those rows cannot change the select-all state through it.
                    StudentListModel model = (StudentListModel)x;
                    return model != null && model.Status == E_Student_Status.正常;
                });
            }
        }

        /// <summary>
        /// 显示学生详细
        /// </summary>
        public ICommand ShowDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    StudentListModel model = (StudentListModel)x;
                    // Opens a detail view for the row's Id as a sub-window of the list. Nothing is
                    // reloaded afterwards.
                    UCStudentDetail p = new UCStudentDetail(model.Id);
                    ucStudentList.OnOpenSubWindow(p, "详细信息");
                });
            }
        }

        /// <summary>
        /// 添加学生命令
        /// </summary>
        public ICommand AddStudentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The form is pre-filled with the filtered class Id, or an empty string when
                    // no class is selected.
                    UCAddStudent p = new UCAddStudent(SelectedClass == null ? string.Empty : SelectedClass.Id);
                    // Subscribed before ShowDialog because ShowDialog blocks until the host
                    // closes. On close, the handler closes the host, reloads the list and then
                    // shows the saved message, even if the reload failed.
                    p.Closed += (sender) =>
                    {
                        templateWindow.Close();

                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        Task.Factory.StartNew(LoadStudentList).ContinueWith((t) =>
                        {
                            ucStudentList.Dispatcher.Invoke((Action)(() =>
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "保存成功");
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                            }));
                        });
                    };
                    // Assigned before ShowDialog, so when Closed fires, templateWindow refers to
                    // this host.
                    templateWindow = new TemplateWindow();
                    templateWindow.Owner = Window.GetWindow(ucStudentList);
                    templateWindow.Title = "新增学生";
                    templateWindow.AddChild(p);
                    templateWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 调班命令
        /// </summary>
        public ICommand ChangeClassCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    StudentListModel model = (StudentListModel)x;
                    // The dialog receives list snapshots made by ToList, plus the current filter
                    // class as its starting choice.
                    ChangeClassWindow win = new ChangeClassWindow(model.StudentName, YearList.ToList(), ClassList.ToList(), selectedClass);
                    win.Owner = Window.GetWindow(ucStudentList);
                    // Only a true dialog result continues. A false result means nothing is sent.
                    if (win.ShowDialog().Value)
                    {
                        // Picking the class already shown sends nothing. For example, with filter
                        // class Id "c1" and dialog choice "c1", the method returns before the bar
                        // is shown.
                        if (selectedClass != null && selectedClass.Id == win.SelectedClass.Id)
                        {
                            return;
                        }
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                        // Built from the dialog's date, class and year, the row's student Id and
                        // the configured user Id.
                        JoinNewClassModel joinModel = new JoinNewClassModel()
                        {
                            JoinDate = win.ChangeDate,
                            NewClassId = win.SelectedClass.Id,
                            NewYearId = win.SelectedYear.Id,
                            StudentId = model.Id,
                            UserId = ConfigBase.UserId
                        };
                        // Uses the async form with a callback. The callback returns to the UI
                        // thread through BeginInvoke before it touches the list or the bar.
                        new JoinNewClassHandler().PostWithJWTAsync(joinModel, result =>
                        {
                            ucStudentList.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Success needs ResponseStatus 1 and Data that converts to true.
                                // The moved student then no longer belongs to the filtered class,
                                // so only its row is removed and no reload runs.
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        StudentList.Remove(model);
                                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "调班成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "调班失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "调班失败");
                                }
                                // Reached on every branch of the callback, so the bar is hidden
                                // after success or failure.
                                ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 毕业命令
        /// </summary>
        public ICommand FinishSchoolCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    StudentListModel model = (StudentListModel)x;
                    // The same dialog serves graduation and withdrawal. Only its title string
                    // differs.
                    FinishSchoolWindow win = new FinishSchoolWindow("毕业", model.StudentName);
                    win.Owner = Window.GetWindow(ucStudentList);
                    if (win.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                        // SchoolId and UserId come from ConfigBase, and the date comes from the
                        // dialog.
                        LeaveSchoolModel leaveModel = new LeaveSchoolModel()
                        {
                            LeaveDate = win.ChangeDate,
                            SchoolId = ConfigBase.SchoolId,
                            StudentId = model.Id,
                            UserId = ConfigBase.UserId
                        };

                        // A three-stage chain. The worker posts and yields a bool, the next stage
                        // reloads only on success and passes the bool on, and the last stage
                        // reports it on the UI thread.
                        Task.Factory.StartNew(() =>
                        {
                            // The synchronous post runs on the worker thread, unlike
                            // ChangeClassCommand, which uses the callback form.
                            var result = new GraduationHandler().PostWithJWT(leaveModel);
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                return true;
                            }
                            return false;
                        }).ContinueWith((t) =>
                        {
                            if (t.Result)
                            {
                                // Runs on the continuation's pool thread. LoadStudentList
                                // dispatches its own collection updates.
                                LoadStudentList();
                            }
                            return t.Result;
                        }).ContinueWith(t =>
                        {
                            // Invoke blocks this continuation until the bar is hidden and the
                            // message box is closed.
                            ucStudentList.Dispatcher.Invoke((Action)(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                if (t.Result)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "毕业成功");
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "毕业失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 退学命令
        /// </summary>
        public ICommand LeaveSchoolCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    StudentListModel model = (StudentListModel)x;
                    // Same flow as graduation, except for the dialog title and the use of
                    // LeaveSchoolHandler with the same LeaveSchoolModel.
                    FinishSchoolWindow win = new FinishSchoolWindow("退学", model.StudentName);
                    win.Owner = Window.GetWindow(ucStudentList);
                    if (win.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                        LeaveSchoolModel leaveModel = new LeaveSchoolModel()
                        {
                            LeaveDate = win.ChangeDate,
                            SchoolId = ConfigBase.SchoolId,
                            StudentId = model.Id,
                            UserId = ConfigBase.UserId
                        };

                        Task.Factory.StartNew(() =>
                        {
                            // A false result here covers a null response, a non-1 status and a
                            // Data that converts to false.
                            var result = new LeaveSchoolHandler().PostWithJWT(leaveModel);
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                return true;
                            }
                            return false;
                        }).ContinueWith((t) =>
                        {
                            if (t.Result)
                            {
                                LoadStudentList();
                            }
                            return t.Result;
                        }).ContinueWith(t =>
                        {
                            ucStudentList.Dispatcher.Invoke((Action)(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                if (t.Result)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "退学成功");
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "退学失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 批量调班命令
        /// </summary>
        public ICommand BatchChangeClassCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A snapshot of the selected rows, taken before the dialog opens. The same
                    // list goes to the dialog and later to BatchChangeClass.
                    List<StudentListModel> batchList = StudentList.Where(p => p.IsSelected).ToList();
                    // With nothing selected, a prompt is shown and no dialog opens.
                    if (batchList.Count > 0)
                    {
                        UCBatchChangeClass win = new UCBatchChangeClass(YearList.ToList(), ClassList.ToList(), selectedYear, selectedClass, batchList);
                        // One JoinNewClassModel is built per selected student, all sharing the
                        // dialog's date, class and year. Three selected students give three models
                        // in a single batch post.
                        win.Closed += (sender) =>
                        {
                            templateWindow.Close();
                            List<JoinNewClassModel> list = new List<JoinNewClassModel>();
                            foreach (var item in batchList)
                            {
                                JoinNewClassModel model = new JoinNewClassModel()
                                {
                                    JoinDate = win.ChangeDate,
                                    NewClassId = win.SelectedClass.Id,
                                    NewYearId = win.SelectedYear.Id,
                                    StudentId = item.Id,
                                    UserId = ConfigBase.UserId
                                };
                                list.Add(model);
                            }

                            // Both lists are passed so that, on success, exactly these row objects
                            // can be removed from StudentList.
                            BatchChangeClass(list, batchList);
                        };
                        templateWindow = new TemplateWindow();
                        templateWindow.Owner = Window.GetWindow(ucStudentList);
                        templateWindow.Title = "批量调班";
                        templateWindow.AddChild(win);
                        templateWindow.ShowDialog();
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "请选择要调班的学生");
                    }
                });
            }
        }

        /// <summary>
        /// 批量毕业命令
        /// </summary>
        public ICommand BatchFinishSchoolCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The selection is taken the same way as for batch class changes. Rows of any
                    // status that are selected are included.
                    List<StudentListModel> batchList = StudentList.Where(p => p.IsSelected).ToList();
                    if (batchList.Count > 0)
                    {
                        UCBatchGraduation win = new UCBatchGraduation(batchList);
                        win.Closed += (sender) =>
                        {
                            templateWindow.Close();
                            List<LeaveSchoolModel> list = new List<LeaveSchoolModel>();
                            // One LeaveSchoolModel is built per selected student, all with the
                            // same leave date from the dialog.
                            foreach (var item in batchList)
                            {
                                LeaveSchoolModel model = new LeaveSchoolModel()
                                {
                                    LeaveDate = win.ChangeDate,
                                    SchoolId = ConfigBase.SchoolId,
                                    StudentId = item.Id,
                                    UserId = ConfigBase.UserId
                                };
                                list.Add(model);
                            }

                            BatchGraduation(list, batchList);
                        };
                        templateWindow = new TemplateWindow();
                        templateWindow.Owner = Window.GetWindow(ucStudentList);
                        templateWindow.Title = "批量毕业";
                        templateWindow.AddChild(win);
                        templateWindow.ShowDialog();
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "请选择要毕业的学生");
                    }
                });
            }
        }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reloads with the current year, class, status and search key. The bar is
                    // hidden even if the load fails.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(LoadStudentList).ContinueWith((t) =>
                    {
                        ucStudentList.Dispatcher.Invoke((Action)(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 恢复命令
        /// </summary>
        public ICommand RestoreCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    StudentListModel model = (StudentListModel)x;
                    // Like ChangeClassWindow, but there is no early return when the same class is
                    // picked, so every confirmed restore is posted.
                    RestoreWindow win = new RestoreWindow(model.StudentName, YearList.ToList(), ClassList.ToList(), selectedClass);
                    win.Owner = Window.GetWindow(ucStudentList);
                    if (win.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                        JoinNewClassModel joinModel = new JoinNewClassModel()
                        {
                            JoinDate = win.ChangeDate,
                            NewClassId = win.SelectedClass.Id,
                            NewYearId = win.SelectedYear.Id,
                            StudentId = model.Id,
                            UserId = ConfigBase.UserId
                        };

                        // The synchronous post runs on a worker, with the same success test as
                        // graduation.
                        Task.Factory.StartNew(() =>
                        {
                            var result = new JoinNewClassHandler().PostWithJWT(joinModel);
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                return true;
                            }
                            return false;
                        }).ContinueWith((t) =>
                        {
                            if (t.Result)
                            {
                                //恢复后删除此学生
                                LoadStudentList();
                            }
                            return t.Result;
                        }).ContinueWith(t =>
                        {
                            // BeginInvoke lets this continuation finish without waiting for the
                            // message box, unlike the Invoke used for graduation.
                            ucStudentList.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                if (t.Result)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "恢复成功");
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "恢复失败");
                                }
                            }));
                        });
                    }
                });
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 当班级值改变前的值
        /// </summary>
        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            // The selection before the user picks from the drop-down. The closed handler compares
            // against it.
            oldClass = selectedClass;
        }

        /// <summary>
        /// 当班级值改变时触发（下拉列表关闭时）
        /// </summary>
        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // A reference comparison. Only a different DicModel instance triggers a reload.
            if (selectedClass != oldClass)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadStudentList).ContinueWith((t) =>
                {
                    ucStudentList.Dispatcher.Invoke((Action)(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        /// <summary>
        /// 当年份值改变前的值
        /// </summary>
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = selectedYear;
        }

        /// <summary>
        /// 当年份值改变时触发（下拉列表关闭时）
        /// </summary>
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A different year needs new classes first, because LoadClassList sets SelectedClass
            // to the new year's first class, and LoadStudentList reads that class.
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // Chained so the students load only after the class list has been dispatched, and
                // the bar hides after both.
                Task.Factory.StartNew(LoadClassList).ContinueWith((t) =>
                {
                    LoadStudentList();
                }).ContinueWith((t) =>
                {
                    ucStudentList.Dispatcher.Invoke((Action)(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
                
            }
        }

        /// <summary>
        /// 当学生状态值改变时触发（下拉列表关闭时）
        /// </summary>
        private void CBoxStatus_DropDownClosed(object sender, EventArgs e)
        {
            // A reference comparison against the value saved when the drop-down opened. Only a
            // changed status reloads the students.
            if (selectedStatus != status)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadStudentList).ContinueWith((t) =>
                {
                    ucStudentList.Dispatcher.Invoke((Action)(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        /// <summary>
        /// 当学生状态值改变前的值
        /// </summary>
        private void CBoxStatus_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot for CBoxStatus_DropDownClosed.
            status = selectedStatus;
        }

        #endregion

        #region 方法

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // Shown on the UI thread before the chain starts. Only the final continuation hides
            // it.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            // Order matters: classes need the SelectedYear set by LoadYearList, and students need
            // year, class and status. Each step passes the shared cancellation token, but the last
            // continuation has none, so it still runs after a cancellation and hides the bar.
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) => { LoadClassList(); }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) => { LoadStatusList(); }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) => { LoadStudentList(); }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    ucStudentList.Dispatcher.Invoke((Action)(() => { isLoaded = true; ixrovoProgressBar.Visibility = Visibility.Hidden; }));
                });
        }

        /// <summary>
        /// 获取年份列表（带“已毕业”）
        /// </summary>
        private void LoadYearList()
        {
            // Fetched for the configured school. The result is deserialized and applied on the UI
            // thread.
            GetYearListForFilterHandler yearHandler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            var yearResult = yearHandler.GetWithJWT();
            // On a null response or a non-1 status, YearList stays empty and SelectedYear stays
            // null. LoadClassList then sends an empty year Id.
            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                ucStudentList.Dispatcher.Invoke((Action)(() =>
                {
                    // Data is turned back into a string and parsed as a list of DicModel.
                    var list = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());
                    foreach (var item in list)
                    {
                        YearList.Add(item);
                    }
                    //默认选择当前年份
                    if (list != null && list.Count > 0)
                    {
                        // The configured current year is preferred. With Ids [a, b] and
                        // CurrentYearId b, b is selected. With CurrentYearId z, a is selected.
                        if (list.Any(p => p.Id == ConfigBase.CurrentYearId))
                        {
                            SelectedYear = list.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);
                        }
                        else
                        {
                            SelectedYear = list.FirstOrDefault();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 获取班级列表（根据年份变化而变化）
        /// </summary>
        private void LoadClassList()
        {
            // Sends the selected year Id, or an empty string when no year is selected. The other
            // two arguments are fixed.
            GetClassListForFilterHandler handler = new GetClassListForFilterHandler(selectedYear == null ? string.Empty : selectedYear.Id, string.Empty, false);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucStudentList.Dispatcher.Invoke((Action)(() =>
                {
                    var list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    // Cleared and refilled in one dispatcher call, so bindings never see old and
                    // new classes mixed.
                    ClassList.Clear();
                    foreach (var item in list)
                    {
                        ClassList.Add(item);
                    }
                    // An extra entry with an empty Id, placed last. Selecting it sends an empty
                    // class Id to the student query. It is never chosen by default.
                    ClassList.Add(new DicModel() { Id = string.Empty, DicName = "未分班" });
                    //默认选择第一个班级
                    if (list != null && list.Count > 0)
                    {
                        SelectedClass = list[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载学生状态列表
        /// </summary>
        private void LoadStatusList()
        {
            // Built locally with no server call. The Ids "0" and "1" are sent as the status
            // filter.
            List<DicModel> list = new List<DicModel>()
            {
                new DicModel(){Id="0",DicName="全部"},
                new DicModel(){Id="1",DicName="正常"},
            };
            ucStudentList.Dispatcher.Invoke((Action)(() =>
            {
                StatusList.Clear();
                foreach (var item in list)
                {
                    StatusList.Add(item);
                }
                //默认选择
                SelectedStatus = list[1];
            }));
        }

        /// <summary>
        /// 获取学生列表（根据年份和班级变化而变化）
        /// </summary>
        private void LoadStudentList()
        {
            // Reads the four filter fields from the calling thread. A missing selection becomes an
            // empty string, and the key is trimmed, so "  abc " is sent as "abc".
            GetStudentListHandler handler = new GetStudentListHandler(selectedYear != null ? selectedYear.Id : string.Empty,
                selectedClass != null ? selectedClass.Id : string.Empty,
                searchKey.Trim(), selectedStatus != null ? selectedStatus.Id : string.Empty);
            var result = handler.GetWithJWT();
            // On a null response or a non-1 status, the rows and TotalCount keep their previous
            // values.
            if (result != null && result.ResponseStatus == 1)
            {
                ucStudentList.Dispatcher.Invoke((Action)(() =>
                {
                    var list = JsonHelper.ToObject<List<StudentListModel>>(result.Data.ToString());
                    // Clears and refills the same collection instead of replacing it, so the
                    // DataGrid binding keeps its source.
                    StudentList.Clear();
                    foreach (var item in list)
                    {
                        StudentList.Add(item);
                    }
                    TotalCount = list.Count;
                    // The new rows replace the old ones, so the select-all box is unchecked to
                    // match.
                    AllSelected = false;
                }));
            }
        }

        /// <summary>
        /// 批量调班
        /// </summary>
        /// <param name="list">调班实体</param>
        /// <param name="studentList">需要调班的学生列表</param>
        private void BatchChangeClass(List<JoinNewClassModel> list, List<StudentListModel> studentList)
        {
            // The whole batch goes in one request. The client either removes every given row or
            // none.
            new BatchJoinNewClassHandler().PostWithJWTAsync(list, result =>
            {
                ucStudentList.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        if (Convert.ToBoolean(result.Data))
                        {
                            foreach (var item in studentList)
                            {
                                // Removes by reference. A row object that is no longer in
                                // StudentList, for example after a reload, is ignored by Remove.
                                StudentList.Remove(item);
                            }
                            IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "调班成功");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "调班失败");
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "调班失败");
                    }
                    // Reached on every branch of the callback.
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 批量毕业
        /// </summary>
        /// <param name="list">毕业实体列表</param>
        /// <param name="studentList">毕业的学生列表</param>
        private void BatchGraduation(List<LeaveSchoolModel> list, List<StudentListModel> studentList)
        {
            // The same three-stage chain as single graduation: post the list on a worker, reload
            // on success, then report on the UI thread.
            Task.Factory.StartNew(() =>
            {
                // The batch handler receives the whole list in one synchronous post. Success needs
                // status 1 and a Data that converts to true.
                var result = new BatchGraduationHandler().PostWithJWT(list);
                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                {
                    return true;
                }
                return false;
            }).ContinueWith((t) =>
            {
                if (t.Result)
                {
                    // The list is reloaded rather than edited locally, so graduated rows drop out
                    // according to the server's current data.
                    LoadStudentList();
                }
                return t.Result;
            }).ContinueWith(t =>
            {
                ucStudentList.Dispatcher.Invoke((Action)(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                    if (t.Result)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "毕业成功");
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentList), "毕业失败");
                    }
                }));
            });
        }
        #endregion
    }
}
