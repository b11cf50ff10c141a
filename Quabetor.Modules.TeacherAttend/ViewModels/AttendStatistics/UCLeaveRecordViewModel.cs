/*
 * Backs a leave-record list view. It loads department, class and attendance-group filter options
 * from HTTP handlers, then fetches a total count and one page of leave records matching the
 * selected filters and search text. The loaded command captures the view and its named controls,
 * wires the combo-box and pager events, and starts Init, which runs the loads in sequence on
 * background tasks. Network calls run off the UI thread, and results are written back through the
 * view's dispatcher. Filter changes, search, adding a record and paging re-query the server, while
 * a confirmed delete removes the row locally.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.AttendStatistics;
using Quabetor.Modules.TeacherAttend.Views.EveryDayAttend;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendStatistics
{
    public class UCLeaveRecordViewModel : ViewModelBase
    {
        /// <summary>
        /// The view captured by the loaded command. Nearly every other member uses it for its
        /// dispatcher, owner window or combo boxes, so the loaded command must run before any other
        /// command or handler.
        /// </summary>
        UCLeaveRecord ucLeaveRecord;
        IxroVoSprocketProgressBar ixrovoProgressBar;
        IxroVoPageControl ixrovoPageControl;

        /// <summary>
        /// Set on the UI thread only after Init's whole chain finishes. Until then, page changes
        /// update currentPageIndex but do not fetch.
        /// </summary>
        bool isLoaded;

        /// <summary>
        /// One-based page number. LoadRecordList turns it into a row range, and LoadRecordListAsync
        /// resets it to 1 whenever the result set may change.
        /// </summary>
        int currentPageIndex = 1;
        int pageSize = 50;
        /// <summary>
        /// Initial value shown until LoadRecordCount writes the count returned by the server.
        /// </summary>
        int totalCount = 100;

        private ObservableCollection<LeaveRecordModel> leaveRecordList;
        /// <summary>
        /// Created on first access, so the getter never returns null. LoadRecordList clears and
        /// refills this same instance rather than replacing it, and the delete command removes
        /// single rows from it.
        /// </summary>
        public ObservableCollection<LeaveRecordModel> LeaveRecordList
        {
            get
            {
                if (leaveRecordList == null)
                {
                    leaveRecordList = new ObservableCollection<LeaveRecordModel>();
                }
                return leaveRecordList;
            }
        }

        private ObservableCollection<DicModel> departmentList;
        public ObservableCollection<DicModel> DepartmentList
        {
            get
            {
                if (departmentList == null)
                {
                    departmentList = new ObservableCollection<DicModel>();
                }
                return departmentList;
            }
        }

        /// <summary>
        /// Current department filter. Its Id goes to both the count and list queries, with an empty
        /// string sent when nothing is selected.
        /// </summary>
        private DicModel selectedDepartment;
        public DicModel SelectedDepartment
        {
            get
            {
                return selectedDepartment;
            }
            set
            {
                selectedDepartment = value;
                RaisePropertyChanged("SelectedDepartment");
            }
        }

        private ObservableCollection<DicModel> classList;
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
        public DicModel SelectedClass
        {
            get
            {
                return selectedClass;
            }
            set
            {
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }

        private ObservableCollection<DicModel> attendGroupList;
        public ObservableCollection<DicModel> AttendGroupList
        {
            get
            {
                if (attendGroupList == null)
                {
                    attendGroupList = new ObservableCollection<DicModel>();
                }
                return attendGroupList;
            }
        }

        private DicModel selectedAttendGroup;
        public DicModel SelectedAttendGroup
        {
            get
            {
                return selectedAttendGroup;
            }
            set
            {
                selectedAttendGroup = value;
                RaisePropertyChanged("SelectedAttendGroup");
            }
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        public int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        private string searchKey;
        public string SearchKey
        {
            get
            {
                return searchKey;
            }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// Expects the view itself as the command parameter, because it casts it and looks up the
        /// pager and progress bar by name. A wrong parameter or a missing control name throws here,
        /// before Init runs.
        /// </summary>
        public ICommand UCLeaveRecordLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ucLeaveRecord = (UCLeaveRecord)x;
                    ixrovoPageControl = (IxroVoPageControl)ucLeaveRecord.FindName("ixrovoPageControl");
                    ixrovoPageControl.PageChanged += new IxroVoPageControl.PageChangedEventHandler(ixrovoPageControl_PageChanged);
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucLeaveRecord.FindName("ixrovoProgressBar");
                    ucLeaveRecord.cBoxDepartment.DropDownClosed += cBoxDepartment_DropDownClosed;
                    ucLeaveRecord.cBoxDepartment.DropDownOpened += cBoxDepartment_DropDownOpened;
                    ucLeaveRecord.cBoxClass.DropDownOpened += cBoxClass_DropDownOpened;
                    ucLeaveRecord.cBoxClass.DropDownClosed += cBoxClass_DropDownClosed;
                    ucLeaveRecord.cBoxGroup.DropDownOpened += CBoxGroup_DropDownOpened;
                    ucLeaveRecord.cBoxGroup.DropDownClosed += CBoxGroup_DropDownClosed;
                    Init();
                });
            }
        }

        /// <summary>
        /// Re-queries from page 1 using the current filters and SearchKey.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LoadRecordListAsync();
                });
            }
        }

        public ICommand DelCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Expects the row's LeaveRecordModel as the parameter, and only a Yes answer
                    // sends the request.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucLeaveRecord), "确定要删除此记录吗?", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                    {
                        LeaveRecordModel model = (LeaveRecordModel)x;
                        // The callback is marshalled to the UI thread with BeginInvoke, which does
                        // not block. The row is removed only when the status is 1 and Data
                        // converts to true. The list is not refetched, so TotalCount keeps its
                        // earlier value.
                        new DelLeaveRecordHandler().PostWithJWTAsync(model.RecordId, result =>
                        {
                            ucLeaveRecord.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        LeaveRecordList.Remove(model);
                                        IxroVoMessageBox.Show(Window.GetWindow(ucLeaveRecord), "取消成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucLeaveRecord), "取消失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucLeaveRecord), "取消失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        public ICommand AddLeaveRecordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Opens a modal dialog owned by the view's window. Only a true dialog result
                    // triggers a reload from page 1 and the success message.
                    var newWin = new AddLeaveRecordWindow(string.Empty);
                    newWin.Owner = Window.GetWindow(ucLeaveRecord);
                    bool? result = newWin.ShowDialog();
                    if (result.Value)
                    {
                        LoadRecordListAsync();
                        IxroVoMessageBox.Show(Window.GetWindow(ucLeaveRecord), "新增请假记录成功");
                    }
                });
            }
        }

        /// <summary>
        /// Pager event: stores the new page and, once loading has finished, fetches only that
        /// page's rows, not the count.
        /// </summary>
        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            currentPageIndex = args.NewPage;
            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                // Runs on the thread pool. The continuation hides the progress bar whether the
                // load completed or threw, because a ContinueWith without options runs on any
                // completion.
                var s = System.Threading.Tasks.Task.Factory.StartNew(LoadRecordList);
                s.ContinueWith(t =>
                {
                    ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    }));
                });
            }
        }

        /// <summary>
        /// Selections captured when each drop-down opens. The matching closed handler compares the
        /// current selection against them.
        /// </summary>
        private DicModel department, oldClass, group;
        private void cBoxDepartment_DropDownOpened(object sender, System.EventArgs e)
        {
            department = selectedDepartment;
        }
        private void cBoxDepartment_DropDownClosed(object sender, System.EventArgs e)
        {
            // Reloads only when something is selected and it differs by Equals from the value
            // captured on open. For example, opening and closing without picking a different
            // department sends no query.
            if (selectedDepartment != null && !selectedDepartment.Equals(department))
            {
                LoadRecordListAsync();
            }
        }

        private void cBoxClass_DropDownClosed(object sender, System.EventArgs e)
        {
            // Same rule as the department box: no query unless the class selection actually
            // changed while the list was open.
            if (selectedClass != null && !selectedClass.Equals(oldClass))
            {
                LoadRecordListAsync();
            }
        }

        private void cBoxClass_DropDownOpened(object sender, System.EventArgs e)
        {
            oldClass = selectedClass;
        }

        private void CBoxGroup_DropDownClosed(object sender, System.EventArgs e)
        {
            // Same rule for the attendance-group box, compared with the value stored in group.
            if (selectedAttendGroup != null && !selectedAttendGroup.Equals(group))
            {
                LoadRecordListAsync();
            }
        }

        private void CBoxGroup_DropDownOpened(object sender, System.EventArgs e)
        {
            group = selectedAttendGroup;
        }

        /// <summary>
        /// The order matters: the three filter loaders pick default selections before
        /// LoadRecordCount and LoadRecordList read them. Each loader writes through
        /// Dispatcher.Invoke, which blocks until the UI update is done, so the next step sees the
        /// new selection. Continuations without options run even if the previous step threw. If the
        /// token is cancelled, the continuations that carry it are cancelled, but the last one has
        /// no token, so isLoaded is still set and the progress bar hidden.
        /// </summary>
        private void Init()
        {
            System.Threading.Tasks.Task.Factory.StartNew(LoadDepartmentList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadClassList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadAttendGroupList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadRecordCount();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadRecordList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        private void LoadDepartmentList()
        {
            // Data is parsed as a JSON list of DicModel. The collection is touched only when the
            // status is 1, so on failure the previous options and selection stay as they were.
            GetDepartmentListForFilterHandler handler = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var items = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                
                ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                {
                    DepartmentList.Clear();
                    if (items != null && items.Count > 0)
                    {
                        foreach (var item in items)
                        {
                            this.DepartmentList.Add(item);
                        }

                        // Preselects the department whose Id matches the view's DepartmentId.
                        // FirstOrDefault yields null when none matches, which leaves no selection,
                        // and the queries then send an empty department id. Without an id, the
                        // first item is chosen.
                        if (!string.IsNullOrEmpty(ucLeaveRecord.DepartmentId))
                        {
                            this.SelectedDepartment = this.DepartmentList.FirstOrDefault(p => p.Id == ucLeaveRecord.DepartmentId);
                        }
                        else
                        {
                            this.SelectedDepartment = this.DepartmentList[0];
                        }
                    }
                }));
            }
        }
        private void LoadClassList()
        {
            // Uses the current year id and an empty second argument rather than the selected
            // department, so the class options do not change with the department choice.
            GetClassListForFilterHandler handler = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var items = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.ClassList.Clear();
                    if (items != null && items.Count > 0)
                    {
                        foreach (var item in items)
                        {
                            this.ClassList.Add(item);
                        }
                        // Same selection rule as departments: match the view's ClassId, or else
                        // take the first class.
                        if (!string.IsNullOrEmpty(ucLeaveRecord.ClassId))
                        {
                            this.SelectedClass = this.ClassList.FirstOrDefault(p => p.Id == ucLeaveRecord.ClassId);
                        }
                        else
                        {
                            this.SelectedClass = this.ClassList[0];
                        }
                    }
                }));
            }
        }

        private void LoadAttendGroupList()
        {
            // The query is scoped by school and by the current user id.
            GetAttendGroupListForFilterHandler handler = new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, true);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var items = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.AttendGroupList.Clear();
                    if (items != null && items.Count > 0)
                    {
                        foreach (var item in items)
                        {
                            this.AttendGroupList.Add(item);
                        }

                        // Matches the view's AttendGroupId, falling back to the first group, as
                        // with the other two filters.
                        if (!string.IsNullOrEmpty(ucLeaveRecord.AttendGroupId))
                        {
                            this.SelectedAttendGroup = this.AttendGroupList.FirstOrDefault(p => p.Id == ucLeaveRecord.AttendGroupId);
                        }
                        else
                        {
                            this.SelectedAttendGroup = this.AttendGroupList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Shows the progress bar directly, so it must be called on the UI thread. It resets to
        /// page 1 because the filters or data changed, then gets the count before the rows. This
        /// chain passes no cancellation token, and the final step hides the bar even if an earlier
        /// step threw.
        /// </summary>
        private void LoadRecordListAsync()
        {
            currentPageIndex = 1;
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(LoadRecordCount)
                .ContinueWith(a =>
                {
                    LoadRecordList();
                })
                .ContinueWith(t =>
                {
                    ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// Reads the selections from a background thread and sends empty strings for null filters.
        /// The search text is passed as is.
        /// </summary>
        private void LoadRecordCount()
        {
            GetLeaveRecordCountHandler handler = new GetLeaveRecordCountHandler(ConfigBase.SchoolId,
                selectedDepartment == null ? string.Empty : selectedDepartment.Id,
                SelectedClass == null ? string.Empty : SelectedClass.Id,
                SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id,
                ConfigBase.UserId,
                SearchKey);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // TotalCount is written on the UI thread so its bindings update there. When the
                // request fails, TotalCount keeps its previous value.
                ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }
        private void LoadRecordList()
        {
            // The range is one-based and inclusive. With pageSize 50, page 1 gives rows 1 to 50,
            // and page 3 gives (3-1)*50+1 = 101 through 3*50 = 150.
            int startRowIndex = (currentPageIndex - 1) * pageSize + 1;
            int endRowIndex = currentPageIndex * pageSize;
            GetLeaveRecordListHandler handler = new GetLeaveRecordListHandler(ConfigBase.SchoolId,
                selectedDepartment == null ? string.Empty : selectedDepartment.Id,
                SelectedClass == null ? string.Empty : SelectedClass.Id,
                SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id,
                ConfigBase.UserId,
                SearchKey,
                startRowIndex, endRowIndex);
            var result = handler.GetWithJWT();
            // Stays null when the request fails or returns a status other than 1.
            List<LeaveRecordModel> items = null;
            if (result != null && result.ResponseStatus == 1)
            {
                items = JsonHelper.ToObject<List<LeaveRecordModel>>(result.Data.ToString());
            }

            // The list is cleared whatever the outcome, so a failed or empty response shows an
            // empty page rather than rows from the previous query.
            ucLeaveRecord.Dispatcher.Invoke(new System.Action(() =>
            {
                this.LeaveRecordList.Clear();
                if (items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        this.LeaveRecordList.Add(item);
                    }
                }
            }));
        }
    }
}
