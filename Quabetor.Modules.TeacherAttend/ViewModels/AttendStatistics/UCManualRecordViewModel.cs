/*
 * Loads filter lists for departments, classes and attendance groups from HTTP handlers, then a
 * record count and one page of manual records filtered by those selections and SearchKey, and lets
 * the user delete a record after confirming. The Loaded command captures the view, resolves the
 * pager and progress bar, hooks the drop-down and page events, then calls Init to run every load
 * in order on a background task. Later reloads come from SearchCommand, from a filter changing
 * when its drop-down closes, or from a page change. Each reload runs server calls off the UI
 * thread and routes collection and property updates through the view's Dispatcher. The count and
 * list loaders both read currentPageIndex, pageSize and the three selections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using Quabetor.Modules.TeacherAttend.Views.AttendStatistics;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Handlers;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight.Messaging;
using IxroVo.ShareLibrary.Models;
using IxroVo.ControlLibrary;
using GalaSoft.MvvmLight.Threading;
using System.Threading;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendStatistics
{
    public class UCManualRecordViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the Loaded command. Every loader and handler dereferences it for the
        /// Dispatcher and named controls, so that command must have run first.
        /// </summary>
        private UCManualRecord ucManualRecord;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        private IxroVoPageControl ixrovoPageControl;

        /// <summary>
        /// 1-based page number. LoadRecordListAsync resets it to 1, and the pager's PageChanged
        /// event sets it.
        /// </summary>
        private int currentPageIndex = 1;
        /// <summary>
        /// With 50, page 3 asks the server for rows 101 through 150 (see LoadRecordList).
        /// </summary>
        private int pageSize = 50;
        private int totalCount = 100;
        /// <summary>
        /// Set to true on the UI thread only when Init's whole chain has ended. Until then, page
        /// changes record the new index but load nothing.
        /// </summary>
        private bool isLoaded;

        private ObservableCollection<ManualRecordModel> manualRecordList;
        private ObservableCollection<DicModel> departmentList;
        private DicModel selectedDepartment;

        private ObservableCollection<DicModel> classList;
        private DicModel selectedClass;

        private ObservableCollection<DicModel> attendGroupList;
        private DicModel selectedAttendGroup;

        private string searchKey;

        /// <summary>
        /// Created on first read and never replaced, so the bound view keeps one instance. Loaders
        /// Clear and refill it instead of assigning a new collection.
        /// </summary>
        public ObservableCollection<ManualRecordModel> ManualRecordList
        {
            get
            {
                if (manualRecordList == null)
                {
                    manualRecordList = new ObservableCollection<ManualRecordModel>();
                }
                return manualRecordList;
            }
        }

        /// <summary>
        /// Same lazy, never-replaced pattern. LoadDepartmentList clears and refills it.
        /// </summary>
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
        /// Read by LoadRecordCount and LoadRecordList, which send an empty Id when it is null. The
        /// drop-down handlers compare it with a snapshot to decide whether to reload.
        /// </summary>
        public DicModel SelectedDepartment
        {
            get { return selectedDepartment; }
            set
            {
                selectedDepartment = value;
                RaisePropertyChanged("SelectedDepartment");
            }
        }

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

        public DicModel SelectedClass
        {
            get { return selectedClass; }
            set
            {
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }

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

        public DicModel SelectedAttendGroup
        {
            get { return selectedAttendGroup; }
            set
            {
                selectedAttendGroup = value;
                RaisePropertyChanged("SelectedAttendGroup");
            }
        }

        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// Keeps the view, finds the pager and progress bar by name, and hooks the page and
        /// drop-down events before Init, so every later reload can reach them. The getter builds a
        /// new RelayCommand on each read.
        /// </summary>
        public ICommand UCManualRecordLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ucManualRecord = (UCManualRecord)x;
                    ixrovoPageControl = (IxroVoPageControl)ucManualRecord.FindName("ixrovoPageControl");
                    ixrovoPageControl.PageChanged += new IxroVoPageControl.PageChangedEventHandler(ixrovoPageControl_PageChanged);

                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucManualRecord.FindName("ixrovoProgressBar");
                    ucManualRecord.cBoxDepartment.DropDownClosed += new EventHandler(cBoxDepartment_DropDownClosed);
                    ucManualRecord.cBoxDepartment.DropDownOpened += new EventHandler(cBoxDepartment_DropDownOpened);
                    ucManualRecord.cBoxClass.DropDownOpened += new EventHandler(cBoxClass_DropDownOpened);
                    ucManualRecord.cBoxClass.DropDownClosed += new EventHandler(cBoxClass_DropDownClosed);
                    ucManualRecord.cBoxGroup.DropDownOpened += new EventHandler(CBoxGroup_DropDownOpened);
                    ucManualRecord.cBoxGroup.DropDownClosed += new EventHandler(CBoxGroup_DropDownClosed);

                    Init();
                });
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Restarts at page 1 and reloads the count and the list with the current
                        // filters and SearchKey.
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
                    // The server call happens only after the user answers Yes to the confirmation
                    // prompt.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucManualRecord), "确定要取消补签吗?", "", IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                    {
                        ManualRecordModel model = (ManualRecordModel)x;

                        DelManualRecordHandler handler = new DelManualRecordHandler();
                        // The callback goes through BeginInvoke because the collection and message
                        // boxes must be touched on the UI thread. The row is removed only when
                        // ResponseStatus is 1 and Data converts to true. Any other outcome,
                        // including a null result, shows the failure message.
                        handler.PostWithJWTAsync(model.RecordId, result =>
                            {
                                ucManualRecord.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            ManualRecordList.Remove(model);
                                            IxroVoMessageBox.Show(Window.GetWindow(ucManualRecord), "取消成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucManualRecord), "取消失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucManualRecord), "取消失败");
                                    }
                                }));
                            });
                    }
                });
            }
        }

        /// <summary>
        /// Always stores the new page, but loads it, with the progress bar shown, only once
        /// isLoaded is true. This keeps paging events raised during Init from starting a second
        /// load beside Init's own.
        /// </summary>
        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            currentPageIndex = args.NewPage;

            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadRecordList).ContinueWith(t =>
                    {
                        ucManualRecord.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                    });
            }
        }

        /// <summary>
        /// Selection captured when the department drop-down opens. It is compared on close, so
        /// opening and closing without a change triggers no reload.
        /// </summary>
        private DicModel department;
        private void cBoxDepartment_DropDownOpened(object sender, EventArgs e)
        {
            department = selectedDepartment;
        }

        private void cBoxDepartment_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads only when a department is selected and it differs, by DicModel.Equals, from
            // the snapshot taken on open.
            if (
                selectedDepartment != null &&
                !selectedDepartment.Equals(department)
                )
                LoadRecordListAsync();
        }

        /// <summary>
        /// Same open/close snapshot scheme as the department box, for the class filter.
        /// </summary>
        private DicModel oldClass;
        private void cBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            if (
                selectedClass != null &&
                !selectedClass.Equals(oldClass)
                )
                LoadRecordListAsync();
        }
        private void cBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }

        /// <summary>
        /// Same snapshot scheme, for the attendance-group filter.
        /// </summary>
        private DicModel group;
        private void CBoxGroup_DropDownClosed(object sender, EventArgs e)
        {
            if (
                selectedAttendGroup != null &&
                !selectedAttendGroup.Equals(group)
                )
                LoadRecordListAsync();
        }

        private void CBoxGroup_DropDownOpened(object sender, EventArgs e)
        {
            group = selectedAttendGroup;
        }

        /// <summary>
        /// Runs the loads in sequence on pool threads: departments, classes, groups, then the
        /// record count and the first page. The order matters because each list loader sets its
        /// selection synchronously through Dispatcher.Invoke, and LoadRecordCount and
        /// LoadRecordList read those selections. ContinueWith starts each step after the previous
        /// one ends, even if that step threw. The steps carry ConfigBase.CancellationToken. The
        /// last one does not, so it still sets isLoaded and hides the progress bar.
        /// </summary>
        private void Init()
        {
            Task.Factory.StartNew(LoadDepartmentList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t0 =>
                {
                    LoadClassList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t0 =>
                {
                    LoadAttendGroupList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t0 =>
                {
                    LoadRecordCount();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t0 =>
                {
                    LoadRecordList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t0 =>
                {
                    ucManualRecord.Dispatcher.Invoke(new Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// Fetches the school's departments. On success it refills DepartmentList on the UI thread
        /// and selects the entry whose Id equals the view's DepartmentId, or the first entry when
        /// that Id is empty. A DepartmentId with no match leaves the selection null. An empty
        /// response clears the list but keeps the previous selection, and a failed call changes
        /// nothing.
        /// </summary>
        private void LoadDepartmentList()
        {
            GetDepartmentListForFilterHandler handler = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucManualRecord.Dispatcher.Invoke(new Action(() =>
                {
                    DepartmentList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (DicModel model in list)
                        {
                            DepartmentList.Add(model);
                        }

                        if (!string.IsNullOrEmpty(ucManualRecord.DepartmentId))
                        {
                            SelectedDepartment = DepartmentList.FirstOrDefault(p => p.Id == ucManualRecord.DepartmentId);
                        }
                        else
                        {
                            SelectedDepartment = DepartmentList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Same pattern for the classes of ConfigBase.CurrentYearId, matched against the view's
        /// ClassId.
        /// </summary>
        private void LoadClassList()
        {
            GetClassListForFilterHandler handler = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucManualRecord.Dispatcher.Invoke(new Action(() =>
                {
                    ClassList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (DicModel model in list)
                        {
                            ClassList.Add(model);
                        }

                        if (!string.IsNullOrEmpty(ucManualRecord.ClassId))
                        {
                            SelectedClass = ClassList.FirstOrDefault(p => p.Id == ucManualRecord.ClassId);
                        }
                        else
                        {
                            SelectedClass = ClassList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Same pattern for the attendance groups of the school and current user, matched against
        /// the view's AttendGroupId.
        /// </summary>
        private void LoadAttendGroupList()
        {
            GetAttendGroupListForFilterHandler handler = new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, true);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucManualRecord.Dispatcher.Invoke(new Action(() =>
                {
                    AttendGroupList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (DicModel model in list)
                        {
                            AttendGroupList.Add(model);
                        }

                        if (!string.IsNullOrEmpty(ucManualRecord.AttendGroupId))
                        {
                            SelectedAttendGroup = AttendGroupList.FirstOrDefault(p => p.Id == ucManualRecord.AttendGroupId);
                        }
                        else
                        {
                            SelectedAttendGroup = AttendGroupList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Used for filter changes and search. It restarts at page 1 because the count and result
        /// set change, then loads the count and the first page in order on a pool thread. The
        /// progress bar is hidden at the end whatever the outcome. It must be called on the UI
        /// thread, since it sets the progress bar directly.
        /// </summary>
        private void LoadRecordListAsync()
        {
            currentPageIndex = 1;
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadRecordCount).ContinueWith(t =>
            {
                LoadRecordList();
            }).ContinueWith(t =>
                {
                    ucManualRecord.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                });
        }

        /// <summary>
        /// 获取教师考勤补签记录总数
        /// </summary>
        private void LoadRecordCount()
        {
            // Null selections are sent as empty Ids, and SearchKey is passed as it stands.
            GetManualRecordCountHandler handler = new GetManualRecordCountHandler(ConfigBase.SchoolId, SelectedDepartment != null ? SelectedDepartment.Id : string.Empty,
                SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id, ConfigBase.UserId, SearchKey);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // TotalCount changes only on success, so a failed call keeps the previous total.
                ucManualRecord.Dispatcher.Invoke(new Action(() =>
                {
                    TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }

        /// <summary>
        /// 获取教师考勤补签记录列表
        /// </summary>
        private void LoadRecordList()
        {
            // Inclusive 1-based row range: with 50 per page, page 1 gives rows 1–50 and page 3
            // gives rows 101–150.
            int fromIndex = (currentPageIndex - 1) * pageSize + 1;
            int toIndex = currentPageIndex * pageSize;

            GetManualRecordListHandler handler = new GetManualRecordListHandler(ConfigBase.SchoolId, SelectedDepartment != null ? SelectedDepartment.Id : string.Empty,
                SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id, ConfigBase.UserId, SearchKey, fromIndex, toIndex);
            HttpResponseModel result = handler.GetWithJWT();
            // Stays null after a failed call, so the list below is cleared and left empty rather
            // than keeping the old page.
            List<ManualRecordModel> list = null;
            if (result != null && result.ResponseStatus == 1)
            {
                list = JsonHelper.ToObject<List<ManualRecordModel>>(result.Data.ToString());
            }

            // Invoke blocks until the UI thread has refilled the list, so any step chained after
            // this sees the update complete.
            ucManualRecord.Dispatcher.Invoke(new Action(() =>
                {
                    ManualRecordList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (ManualRecordModel model in list)
                        {
                            ManualRecordList.Add(model);
                        }
                    }
                }));
        }
    }
}
