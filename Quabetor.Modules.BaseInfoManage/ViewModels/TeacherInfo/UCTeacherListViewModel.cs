/*
 * Backs the teacher list screen: it fills the year, class and status filters and the teacher grid
 * from HTTP handlers, and runs the per-row commands that open forms or post changes for one
 * teacher. After the loaded command hands over the view, the filters load in a fixed chain: years,
 * then classes for the chosen year, then statuses for the chosen class, then teachers for all
 * three. Each step runs on a background task and writes its results back through the view's
 * Dispatcher. Closing a filter drop-down with a new choice reruns the chain from the changed
 * filter downward. Commands that post a change do the request off the UI thread and reload the
 * list on success, then hide the shared progress bar and show a message on the UI thread. Every
 * command and handler uses the view and progress bar captured by the loaded command, so that
 * command must have run first.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using IxroVo.ShareLibrary.Views.ReportView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherInfo;
using Quabetor.Modules.BaseInfoManage.Views.TeacherInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.TeacherInfo
{
    public class UCTeacherListViewModel : ViewModelBase
    {
        /// <summary>
        /// The view passed to the loaded command. Its Dispatcher carries every background result
        /// back to the UI thread, and Window.GetWindow on it supplies the owner for each dialog and
        /// message box. It stays null until the loaded command runs.
        /// </summary>
        private UCTeacherList ucTeacherList;
        /// <summary>
        /// Found by name inside the view. It is made visible before each background load or post
        /// and collapsed on the UI thread when that work ends.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Holds the most recent modal host window. The Closed handlers in AddTeacherCommand and
        /// UpdateCommand close whatever this field refers to when the form closes, which is the
        /// window created just after the handler was attached.
        /// </summary>
        private TemplateWindow templateWindow;
        /// <summary>
        /// Set only in the last step of LoadData, after the whole load chain has finished. It makes
        /// the loaded command skip setup on Loaded events that arrive after that.
        /// </summary>
        private bool isLoaded = false;
        private ObservableCollection<TeacherListModel> teacherList;
        /// <summary>
        /// Created on first read and never replaced, so bindings keep the same instance.
        /// LoadTeacherList clears and refills it on the UI thread.
        /// </summary>
        public ObservableCollection<TeacherListModel> TeacherList
        {
            get
            {
                if (teacherList == null)
                {
                    teacherList = new ObservableCollection<TeacherListModel>();
                }

                return teacherList;
            }
        }
        private ObservableCollection<DicModel> yearList;
        /// <summary>
        /// Uses the same lazy, never-replaced pattern as TeacherList, and LoadYearList refills it.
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
        private DicModel selectedYear;
        /// <summary>
        /// Setting this only raises change notification. The classes and teachers reload from the
        /// year drop-down's closed handler, not from this setter.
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
        private ObservableCollection<DicModel> classList;
        /// <summary>
        /// Uses the same lazy pattern, and LoadClassList refills it. ChangeClassCommand passes a
        /// copy of it to its dialog.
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
        /// Read by LoadStatusList to choose the third status label, and by LoadTeacherList and
        /// ChangeClassCommand. Changing it reloads nothing by itself.
        /// </summary>
        public DicModel SelectedClass
        {
            get { return selectedClass; }
            set
            {
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }
        private ObservableCollection<DicModel> statusList;
        /// <summary>
        /// Uses the same lazy pattern, and LoadStatusList refills it with exactly three entries.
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
        /// LoadTeacherList parses its Id with int.Parse. The entries come from LoadStatusList,
        /// whose Ids are "0", "1" and "2".
        /// </summary>
        public DicModel SelectedStatus
        {
            get { return selectedStatus; }
            set
            {
                selectedStatus = value;
                RaisePropertyChanged("SelectedStatus");
            }
        }
        private bool allSelected;
        /// <summary>
        /// AllSelectedCommand pushes this value down to the rows, SelectCommand recomputes it from
        /// the rows, and each successful teacher reload resets it to false.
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
        /// Starts empty rather than null, because LoadTeacherList calls Trim on it during the first
        /// load.
        /// </summary>
        private string searchKey = string.Empty;
        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");

                // Clearing the box to empty or whitespace reloads the list at once with no search
                // term. A non-blank key only takes effect when SearchCommand runs.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // ContinueWith without options runs whether the load finished or threw, so the
                    // progress bar is collapsed either way.
                    Task.Factory.StartNew(LoadTeacherList).ContinueWith(t =>
                    {
                        ucTeacherList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
                }
            }
        }
        private int totalCount;
        /// <summary>
        /// Set to the number of rows returned by the last successful teacher load.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        public ICommand UCTeacherListLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of this property. The parameter is
                // cast straight to UCTeacherList, so it must be the view itself.
                return new RelayCommand<Object>(x =>
                {
                    // Setup is skipped only once LoadData's chain has completed and set isLoaded.
                    if (!isLoaded)
                    {
                        ucTeacherList = (UCTeacherList)x;
                        // The progress bar is located by name here, and every later command and
                        // loader depends on it.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucTeacherList.FindName("ixrovoProgressBar");

                        // Each filter box records its selection when its drop-down opens and
                        // compares on close. A reload therefore happens only when the user picks a
                        // different entry, not on every selection change.
                        ucTeacherList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucTeacherList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        ucTeacherList.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                        ucTeacherList.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;
                        ucTeacherList.cBoxStatus.DropDownOpened += CBoxStatus_DropDownOpened;
                        ucTeacherList.cBoxStatus.DropDownClosed += CBoxStatus_DropDownClosed;

                        // Starts the year, class, status and teacher chain. isLoaded becomes true
                        // only at its end.
                        LoadData();
                    }
                });
            }
        }
        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only rows whose CurrentStatus is E_Teacher_Status.正常 follow the header box.
                    // Rows with any other status keep their IsSelected value, which matches the
                    // CanExecute of the row commands that require that same status.
                    foreach (var item in TeacherList)
                    {
                        if (item.CurrentStatus == E_Teacher_Status.正常)
                        {
                            item.IsSelected = AllSelected;
                        }
                    }
                });
            }
        }
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    // Recomputed after a row check box changes. It is true only when every row in
                    // TeacherList, whatever its status, has IsSelected true.
                    AllSelected = TeacherList.All(p => p.IsSelected == true);
                   
                }, x => { return x != null && ((TeacherListModel)x).CurrentStatus == E_Teacher_Status.正常; });
            }
        }
        public ICommand ShowDetailCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    // This command has no CanExecute, so details open for rows of any status.
                    TeacherListModel teacherModel = (TeacherListModel)x;

                    UCTeacherDetail ucTeacherDetail = new UCTeacherDetail(teacherModel.TeacherId);
                    // Details open through the view's OnOpenSubWindow instead of a modal
                    // TemplateWindow, and nothing reloads afterwards.
                    ucTeacherList.OnOpenSubWindow(ucTeacherDetail, "详细信息");
                });
            }
        }
        public ICommand AddTeacherCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    UCAddTeacher ucAddTeacher = new UCAddTeacher();
                    // The handler is attached before the host window exists. When the form closes,
                    // it closes the host, reloads teachers in the background, and shows the
                    // message on the UI thread once the reload has finished.
                    ucAddTeacher.Closed += (sender) =>
                    {
                        templateWindow.Close();

                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        Task.Factory.StartNew(LoadTeacherList).ContinueWith(t =>
                        {
                            ucTeacherList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;

                                IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "保存成功");
                            }));
                        });
                    };

                    // The field must hold this host before the form's Closed can fire, because the
                    // handler reads templateWindow at that moment.
                    templateWindow = new TemplateWindow();
                    templateWindow.Owner = Window.GetWindow(ucTeacherList);
                    templateWindow.Title = "新增教师";
                    templateWindow.AddChild(ucAddTeacher);
                    // ShowDialog blocks until the host window closes.
                    templateWindow.ShowDialog();
                });
            }
        }
        public ICommand DepartmentManageCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Uses the same shared host window, but nothing reloads when it closes.
                    UCDepartmentList ucDepartmentList = new UCDepartmentList();

                    templateWindow = new TemplateWindow();
                    templateWindow.Owner = Window.GetWindow(ucTeacherList);
                    templateWindow.Title = "部门管理";
                    templateWindow.AddChild(ucDepartmentList);
                    templateWindow.ShowDialog();
                });
            }
        }
        public ICommand ExportTeacherCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Export needs at least one checked row. With none checked, a prompt is shown
                    // and no window opens.
                    if (TeacherList.Where(p => p.IsSelected == true).Count() > 0)
                    {
                        ReportWinow reportWindow = new ReportWinow()
                        {
                            Title = "导出教师报表",
                            Owner = Window.GetWindow(ucTeacherList)
                        };

                        // The report window is modeless and is shown before it receives data.
                        // ToList hands it a new list of the rows checked at this moment, so later
                        // check changes do not reach it.
                        reportWindow.Show();
                        reportWindow.ShowTeacherReport(TeacherList.Where(p => p.IsSelected == true).ToList());
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "请选择教师");
                    }
                });
            }
        }
        public ICommand UpdateCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    TeacherListModel teacherModel = (TeacherListModel)x;

                    // The add form is reused with this teacher's id. The Closed handler below does
                    // the same as AddTeacherCommand's: close the host, reload, then show the
                    // message.
                    UCAddTeacher ucAddTeacher = new UCAddTeacher(teacherModel.TeacherId);
                    ucAddTeacher.Closed += (sender) =>
                    {
                        templateWindow.Close();

                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        Task.Factory.StartNew(LoadTeacherList).ContinueWith(t =>
                        {
                            ucTeacherList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "保存成功");
                            }));
                        });
                    };

                    templateWindow = new TemplateWindow();
                    templateWindow.Owner = Window.GetWindow(ucTeacherList);
                    templateWindow.Title = "修改教师";
                    templateWindow.AddChild(ucAddTeacher);
                    templateWindow.ShowDialog();

                }, x => { return x != null && ((TeacherListModel)x).CurrentStatus == E_Teacher_Status.正常; });
            }
        }
        public ICommand ChangeClassCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    //调班操作
                    TeacherListModel teacherModel = (TeacherListModel)x;

                    // The dialog receives the teacher's name, a copy of the current class list,
                    // and the current class filter as the starting choice.
                    ChangeClassWindow changeClassWindow = new ChangeClassWindow(teacherModel.TeacherName, ClassList.ToList(), SelectedClass);
                    changeClassWindow.Owner = Window.GetWindow(ucTeacherList);
                    // ShowDialog returns bool?, and .Value reads it directly. A false result ends
                    // the command with no request.
                    if (changeClassWindow.ShowDialog().Value)
                    {
                        // The Ids are compared with a missing class counted as a null Id. Picking
                        // the class the filter already shows skips the request and shows no
                        // message. For example, filter Id "3" and choice "3" do nothing, while "3"
                        // to "5" or "3" to no class posts a change.
                        if ((selectedClass != null ? selectedClass.Id : null) != (changeClassWindow.SelectedClass != null ? changeClassWindow.SelectedClass.Id : null))
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            // With no class chosen, NewClassId is sent as an empty string. With no
                            // position chosen, PositionId is 0; otherwise the position Id is
                            // parsed with int.Parse.
                            AddTeacherClassModel joinModel = new AddTeacherClassModel()
                            {
                                ChangeDate = changeClassWindow.ChangeDate,
                                NewClassId = changeClassWindow.SelectedClass != null ? changeClassWindow.SelectedClass.Id : string.Empty,
                                PositionId = changeClassWindow.SelectedPosition != null ? int.Parse(changeClassWindow.SelectedPosition.Id) : 0,
                                TeacherId = teacherModel.TeacherId
                            };

                            // The post runs on a worker. The result counts as true only when the
                            // response is non-null, ResponseStatus is 1 and Data converts to true.
                            Task.Factory.StartNew(() =>
                            {
                                var result = new ChangeTeacherClassHandler().PostWithJWT(joinModel);
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    return Convert.ToBoolean(result.Data);
                                }

                                return false;
                            }).ContinueWith(t =>
                            {
                                // The reload runs on the worker before the UI step, so the
                                // refreshed rows are in place when the message appears. The bool
                                // is passed on unchanged.
                                if (t.Result == true)
                                {
                                    LoadTeacherList();
                                }
                                return t.Result;
                            }).ContinueWith(t =>
                            {
                                // The final step moves to the UI thread, collapses the progress
                                // bar, and chooses the message from the passed-on result.
                                ucTeacherList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;

                                    if (t.Result == true)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "调班成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "调班失败");
                                    }

                                }));
                            });
                        }
                    }

                }, x => { return x != null && ((TeacherListModel)x).CurrentStatus == E_Teacher_Status.正常; });
            }
        }
        public ICommand LeaveSchoolCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    //离职操作；
                    TeacherListModel teacherModel = (TeacherListModel)x;
                    // The window receives a status label and the teacher's name. RestoreCommand
                    // opens the same window with a different label. Its ChangeDate becomes the
                    // LeaveDate.
                    LeaveSchoolWindow leaveSchoolWindow = new LeaveSchoolWindow("离园", teacherModel.TeacherName);
                    leaveSchoolWindow.Owner = Window.GetWindow(ucTeacherList);
                    if (leaveSchoolWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        // Besides the teacher and the date, the request carries the current user
                        // id from ConfigBase.
                        LeaveTeacherModel leaveModel = new LeaveTeacherModel()
                        {
                            LeaveDate = leaveSchoolWindow.ChangeDate,
                            TeacherId = teacherModel.TeacherId,
                            UserId = ConfigBase.UserId
                        };

                        // Uses the same three-step chain as ChangeClassCommand: post on a worker,
                        // reload only on a true result, then hide the bar and report on the UI
                        // thread.
                        Task.Factory.StartNew(() =>
                        {
                            var result = new LeaveTeacherHandler().PostWithJWT(leaveModel);
                            if (result != null && result.ResponseStatus == 1)
                            {
                                return Convert.ToBoolean(result.Data);
                            }

                            return false;
                        }).ContinueWith(t =>
                        {
                            if (t.Result == true)
                            {
                                LoadTeacherList();
                            }
                            return t.Result;
                        }).ContinueWith(t =>
                        {
                            ucTeacherList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;

                                if (t.Result == true)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "离园成功");
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "离园失败");
                                }

                            }));
                        });
                    }

                }, x => { return x != null && ((TeacherListModel)x).CurrentStatus == E_Teacher_Status.正常; });
            }
        }
        public ICommand ResetPasswordCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    // The reset is sent only when PasswordWindow returns a true dialog result.
                    // Cancelling leaves the progress bar hidden.
                    Window passwordWindow = new PasswordWindow();
                    passwordWindow.Owner = Window.GetWindow(ucTeacherList);

                    if (passwordWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        TeacherListModel teacherModel = (TeacherListModel)x;

                        // This handler takes a callback instead of a task chain. BeginInvoke
                        // queues the callback's UI work without blocking the caller, and the list
                        // is not reloaded afterwards.
                        new ResetTeacherPasswordHandler().PostWithJWTAsync(teacherModel.TeacherId, (result) =>
                            {
                                ucTeacherList.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // The reset counts as done only when ResponseStatus is 1 and
                                    // Data converts to true. A missing response and a false Data
                                    // both show the same failure message.
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "重置成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "重置失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "重置失败");
                                    }

                                    // The progress bar is hidden after the message box returns,
                                    // because IxroVoMessageBox.Show blocks until the message is
                                    // dismissed.
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                }));
                            });
                    }

                }, x => { return x != null && ((TeacherListModel)x).CurrentStatus == E_Teacher_Status.正常; });
            }
        }
        public ICommand RestoreCommand
        {
            get
            {
                // Unlike the other row commands, this one has no CanExecute predicate, so it is
                // available for rows of any status.
                return new RelayCommand<Object>(x =>
                {
                    TeacherListModel teacherModel = (TeacherListModel)x;
                    LeaveSchoolWindow leaveSchoolWindow = new LeaveSchoolWindow("正常", teacherModel.TeacherName);
                    leaveSchoolWindow.Owner = Window.GetWindow(ucTeacherList);
                    if (leaveSchoolWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        // The dialog's ChangeDate becomes RestoreDate, and the school id comes
                        // from ConfigBase.
                        RestoreTeacherModel restoreModel = new RestoreTeacherModel()
                        {
                            RestoreDate = leaveSchoolWindow.ChangeDate,
                            TeacherId = teacherModel.TeacherId,
                            SchoolId = ConfigBase.SchoolId
                        };

                        Task.Factory.StartNew(() =>
                        {
                            var result = new RestoreTeacherHandler().PostWithJWT(restoreModel);
                            if (result != null && result.ResponseStatus == 1)
                            {
                                // Data is converted to E_Restore_Status through its string form. A
                                // missing response or a status other than 1 gives
                                // E_Restore_Status.失败.
                                return result.Data.ToString().ToObject<E_Restore_Status>();
                            }

                            return E_Restore_Status.失败;

                        }).ContinueWith(t =>
                        {
                            // Only E_Restore_Status.成功 triggers a reload. The other outcomes leave
                            // the rows as they were.
                            if (t.Result == E_Restore_Status.成功)
                            {
                                LoadTeacherList();
                            }
                            return t.Result;
                        }).ContinueWith(t =>
                        {
                            ucTeacherList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;

                                // Each of the three listed results has its own message. A value
                                // matching none of the branches only collapses the progress bar.
                                if (t.Result == E_Restore_Status.成功)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "恢复成功");
                                }
                                else if (t.Result == E_Restore_Status.已入新园)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "该教师已加入其他幼儿园,无法恢复！");
                                }
                                else if (t.Result == E_Restore_Status.失败)
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherList), "恢复失败");
                                }
                            }));
                        });
                    }
                });
            }
        }
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reloads teachers with the current filters and trimmed search key. The filter
                    // lists themselves are not reloaded.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(LoadTeacherList).ContinueWith(t =>
                    {
                        ucTeacherList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// Holds the class selection recorded when the class drop-down opens, for comparison when
        /// it closes.
        /// </summary>
        DicModel oldClass;
        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }
        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // This is a reference comparison. Reopening the box and picking the same entry keeps
            // the same DicModel instance, so nothing reloads.
            if (selectedClass != oldClass)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // The status list is rebuilt first, because its third label depends on the class
                // and rebuilding it resets SelectedStatus. The teachers then reload with the new
                // class and the reset status.
                Task.Factory.StartNew(LoadStatusList).ContinueWith(t =>
                    {
                        LoadTeacherList();
                    })
                    .ContinueWith(t =>
                    {
                        ucTeacherList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        DicModel year;
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = selectedYear;
        }
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A year change reruns everything below it. LoadClassList selects the first class of
            // the new year, LoadStatusList resets the status, and LoadTeacherList reads all three.
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadClassList).ContinueWith(t =>
                {
                    LoadStatusList();
                })
                    .ContinueWith(t =>
                    {
                        LoadTeacherList();
                    })
                    .ContinueWith(t =>
                    {
                        ucTeacherList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        DicModel status;
        private void CBoxStatus_DropDownClosed(object sender, EventArgs e)
        {
            // The status filter only affects the teacher query, so only the teachers reload.
            if (selectedStatus != status)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadTeacherList).ContinueWith(t =>
                    {
                        ucTeacherList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }
        private void CBoxStatus_DropDownOpened(object sender, EventArgs e)
        {
            status = selectedStatus;
        }

        /// <summary>
        /// The order matters because each step reads the selection written by the step before it.
        /// This works because each loader writes through Dispatcher.Invoke, which blocks the worker
        /// until the UI thread has applied the new selection.
        /// </summary>
        private void LoadData()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // These continuations run on any outcome of the previous task, so a step that throws
            // does not stop the next one. Cancelling ConfigBase.CancellationToken skips the steps
            // that carry its token. The last step takes no token, so it always runs to collapse
            // the bar and set isLoaded.
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadClassList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadStatusList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadTeacherList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    ucTeacherList.Dispatcher.Invoke(new Action(() =>
                     {
                         isLoaded = true;
                         ixrovoProgressBar.Visibility = Visibility.Collapsed;
                     }));
                });
        }

        private void LoadYearList()
        {
            // The HTTP call runs on the worker thread, and only the collection update goes through
            // the Dispatcher. A failed response leaves YearList and SelectedYear unchanged.
            HttpResponseModel response = new GetYearListForFilterHandler(ConfigBase.SchoolId).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                List<DicModel> yearList = response.Data.ToString().ToObject<List<DicModel>>();
                ucTeacherList.Dispatcher.Invoke(new Action(() =>
                {
                    YearList.Clear();
                    foreach (var item in yearList)
                    {
                        YearList.Add(item);
                    }

                    if (yearList != null && yearList.Count > 0)
                    {
                        // Prefers the year whose Id equals ConfigBase.CurrentYearId, otherwise the
                        // first year. For example, Ids "a","b" with current year "b" select "b",
                        // and with current year "c" they select "a".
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
        private void LoadClassList()
        {
            // Queries classes for the selected year's Id, or an empty string when no year is
            // selected.
            HttpResponseModel response = new GetClassListForFilterHandler(selectedYear != null ? selectedYear.Id : string.Empty,
                                                                          string.Empty,
                                                                          true)
                                                                          .GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                List<DicModel> classList = response.Data.ToString().ToObject<List<DicModel>>();
                ucTeacherList.Dispatcher.Invoke(new Action(() =>
                {
                    ClassList.Clear();
                    foreach (var item in classList)
                    {
                        ClassList.Add(item);
                    }

                    if (classList != null && classList.Count > 0)
                    {
                        // The first class returned becomes the selection, so a year change always
                        // resets the class filter. An empty result leaves SelectedClass as it was.
                        SelectedClass = classList[0];
                    }
                }));
            }
        }
        private void LoadStatusList()
        {
            // The three status entries are built locally with no HTTP call. Their Ids are parsed
            // to int for the teacher query.
            List<DicModel> statusList = new List<DicModel>();
            statusList.Add(new DicModel { Id = "0", DicName = "全部" });
            statusList.Add(new DicModel { Id = "1", DicName = E_Teacher_Status.正常.ToString() });

            // The third label depends on whether a class with a non-empty Id is selected. This
            // step must therefore run after the class selection is settled.
            if (selectedClass != null && !string.IsNullOrEmpty(selectedClass.Id))
            {
                statusList.Add(new DicModel { Id = "2", DicName = "离班" });
            }
            else
            {
                statusList.Add(new DicModel { Id = "2", DicName = "离职" });
            }

            ucTeacherList.Dispatcher.Invoke(new Action(() =>
            {

                StatusList.Clear();
                foreach (var item in statusList)
                {
                    StatusList.Add(item);
                }

                // Always resets the filter to the second entry, Id "1". That is why a class or
                // year change also resets the status filter.
                SelectedStatus = statusList[1];
            }));
        }
        private void LoadTeacherList()
        {
            // Reads the filter fields directly on the worker thread. A missing year or class is
            // sent as an empty string, a missing status as 0, and the search key is trimmed.
            HttpResponseModel response = new GetTeacherListHandler(selectedYear != null ? selectedYear.Id : string.Empty,
                                                                   selectedClass != null ? selectedClass.Id : string.Empty,
                                                                   selectedStatus != null ? int.Parse(selectedStatus.Id) : 0,
                                                                   searchKey.Trim())
                                                                   .GetWithJWT();

            // A failed response leaves the current rows, TotalCount and AllSelected unchanged.
            if (response != null && response.ResponseStatus == 1)
            {
                var teachers = response.Data.ToString().ToObject<List<TeacherListModel>>();
                ucTeacherList.Dispatcher.Invoke(new Action(() =>
                {
                    TeacherList.Clear();

                    foreach (var item in teachers)
                    {
                        // Rows whose IsSuperAdmin equals 1 have their RoleName overwritten before
                        // they are added.
                        if (item.IsSuperAdmin == 1)
                        {
                            item.RoleName = "超级管理员";
                        }
                        TeacherList.Add(item);
                    }

                    // TotalCount is the number of rows returned. The header box is cleared because
                    // every row has been replaced.
                    TotalCount = teachers.Count;
                    AllSelected = false;
                }));
            }
        }
    }
}
