/*
 * Lists each teacher's attendance for one chosen day, with filter drop-downs, daily totals, and
 * actions for manual signing, regrouping, and adding leave, overtime or travel records. The Loaded
 * command stores the view, hooks the drop-down open and close events, and calls Init. Init fills
 * the department, class, group, work-time and status lists in sequence on a Task chain, selects
 * the first entry of each, and then runs the day query. Later queries go through
 * LoadEveryAttendListAsync when the date changes, a filter changes, a search runs or a record is
 * added. The blocking GetWithJWT calls run on Task threads, and their results reach the bound
 * collections and counters through the view's Dispatcher.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Quabetor.Modules.TeacherAttend.Views.EveryDayAttend;
using System.Windows;
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Handlers;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using System.Threading;

namespace Quabetor.Modules.TeacherAttend.ViewModels.EveryDayAttend
{
    /// <summary>
    /// State is shared between commands run on the UI thread and loaders run on Task threads. The
    /// filter selections that the loaders write are read again by LoadEveryAttendList on a worker
    /// thread. The view reference stored at load time is used by the commands and the loaders.
    /// </summary>
    public class UCEveryDayAttendViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Only UCEveryDayAttendLoadedCommand sets this field, so it is null until then; the
        /// SelectedDate setter checks for that. The commands and loaders use it as the dialog
        /// owner, as the Dispatcher and as the source of named controls. They therefore depend on
        /// the Loaded command having run first.
        /// </summary>
        private UCEveryDayAttend ucEveryDayAttend;
        /// <summary>
        /// It is looked up by name in the view at load time. It is made visible when a day query
        /// starts through LoadEveryAttendListAsync and collapsed when that query's task ends.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// The constructor does no work. Loading waits for the Loaded command because every loader
        /// needs the view's Dispatcher.
        /// </summary>
        public UCEveryDayAttendViewModel()
        {
            
        }

        #region 属性

        /// <summary>
        /// 教师考勤列表
        /// </summary>
        private ObservableCollection<TeacherAttendModel> teacherAttendList;
        /// <summary>
        /// The collection is created on first read and never replaced, since there is no setter.
        /// Refreshes clear and refill the same instance, so bindings stay attached and see each
        /// change through collection notifications.
        /// </summary>
        public ObservableCollection<TeacherAttendModel> TeacherAttendList
        {
            get
            {
                if (teacherAttendList == null)
                {
                    teacherAttendList = new ObservableCollection<TeacherAttendModel>();
                }

                return teacherAttendList;
            }
        }

        #region 筛选

        /// <summary>
        /// 部门列表
        /// </summary>
        private ObservableCollection<DicModel> departmentList;
        /// <summary>
        /// It uses the same lazy, create-once pattern as TeacherAttendList. LoadDepartmentList
        /// clears and refills it inside a Dispatcher.Invoke.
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
        /// 选择的部门
        /// </summary>
        private DicModel selectedDepartment;
        /// <summary>
        /// The setter raises the notification but does not reload. A new query starts only from
        /// cBoxDepartment_DropDownClosed or another reload path, and LoadEveryAttendList reads this
        /// value to build its request.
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

        /// <summary>
        ///班级列表
        /// </summary>
        private ObservableCollection<DicModel> classList;
        /// <summary>
        /// LoadClassList fills it with the classes returned for ConfigBase.CurrentYearId.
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

        /// <summary>
        /// 选择的班级
        /// </summary>
        private DicModel selectedClass;
        /// <summary>
        /// The setter only notifies. cBoxClass_DropDownClosed decides whether the change starts a
        /// query, and the Id becomes the class filter of the day query.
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

        /// <summary>
        /// 考勤分组列表
        /// </summary>
        private ObservableCollection<DicModel> attendGroupList;
        /// <summary>
        /// LoadAttendGroupList fills it with the groups returned for the configured school and the
        /// current user.
        /// </summary>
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

        /// <summary>
        /// 选择的考勤分组
        /// </summary>
        private DicModel selectedAttendGroup;
        /// <summary>
        /// The setter only notifies. A changed value reloads through CBoxGroup_DropDownClosed, and
        /// its Id is sent as the group filter.
        /// </summary>
        public DicModel SelectedAttendGroup
        {
            get { return selectedAttendGroup; }
            set
            {
                selectedAttendGroup = value;
                RaisePropertyChanged("SelectedAttendGroup");
            }
        }

        /// <summary>
        /// 上下班时间段列表
        /// </summary>
        private ObservableCollection<DicModel> workTimeList;
        /// <summary>
        /// LoadWorkTimeList fills it from the server, one request per Init.
        /// </summary>
        public ObservableCollection<DicModel> WorkTimeList
        {
            get
            {
                if (workTimeList == null)
                {
                    workTimeList = new ObservableCollection<DicModel>();
                }

                return workTimeList;
            }
        }

        /// <summary>
        /// 选择的上下班时间段
        /// </summary>
        private DicModel selectedWorkTime;
        /// <summary>
        /// The setter only notifies. Its Id is the work-time filter sent by LoadEveryAttendList,
        /// and a null selection is sent as string.Empty.
        /// </summary>
        public DicModel SelectedWorkTime
        {
            get { return selectedWorkTime; }
            set
            {
                selectedWorkTime = value;
                RaisePropertyChanged("SelectedWorkTime");
            }
        }

        /// <summary>
        /// 考勤状态列表
        /// </summary>
        private ObservableCollection<DicModel> attendStatusList;
        /// <summary>
        /// Unlike the other option lists, it is filled from a fixed local list in
        /// LoadAttendStatusList rather than from the server.
        /// </summary>
        public ObservableCollection<DicModel> AttendStatusList
        {
            get
            {
                if (attendStatusList == null)
                {
                    attendStatusList = new ObservableCollection<DicModel>();
                }

                return attendStatusList;
            }
        }

        /// <summary>
        /// 选择的考勤状态
        /// </summary>
        private DicModel selectedAttendStatus;
        /// <summary>
        /// Its Id is sent as the status filter. The first entry, 全部, carries string.Empty, which is
        /// also what is sent when nothing is selected.
        /// </summary>
        public DicModel SelectedAttendStatus
        {
            get { return selectedAttendStatus; }
            set
            {
                selectedAttendStatus = value;
                RaisePropertyChanged("SelectedAttendStatus");
            }
        }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        private string searchKey;
        /// <summary>
        /// It has no reload of its own. The text is read only when a query runs, whether from
        /// SearchCommand, a date change, a changed filter or an added record.
        /// </summary>
        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        #endregion

        /// <summary>
        /// 当前选择的日期
        /// </summary>
        private DateTime selectedDate = DateTime.Now;
        /// <summary>
        /// It starts as the current local date and time. The setter compares only the date part,
        /// while the query receives the whole value.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                RaisePropertyChanged("SelectedDate");

                // Before the Loaded command runs the view is null. An early assignment therefore
                // only stores the value and notifies, with no label change and no query.
                if (ucEveryDayAttend != null)
                {
                    // Only calendar dates are compared, so moving onto today shows txtToday
                    // whatever the time of day. Any other day collapses it.
                    if (selectedDate.Date == DateTime.Now.Date)
                    {
                        ucEveryDayAttend.txtToday.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ucEveryDayAttend.txtToday.Visibility = Visibility.Collapsed;
                    }

                    // Every assignment through this setter starts a fresh query. Stepping back
                    // three days with PreviousDateRangeCommand issues three queries, one per step.
                    LoadEveryAttendListAsync();
                }
            }
        }

        /// <summary>
        /// 迟到总数
        /// </summary>
        private int beLateCount;
        /// <summary>
        /// It is set to zero before each query. LoadEveryAttendList adds one per teacher with a
        /// late sign-in in any slot. The sign-in commands add one for each manual sign-in the
        /// server returns as 迟到.
        /// </summary>
        public int BeLateCount
        {
            get { return beLateCount; }
            set
            {
                beLateCount = value;
                RaisePropertyChanged("BeLateCount");
            }
        }

        /// <summary>
        /// 早退总数
        /// </summary>
        private int earlyCount;
        /// <summary>
        /// It is counted like BeLateCount but for 早退 sign-outs. The sign-out commands add one when
        /// a manual sign-out comes back as 早退.
        /// </summary>
        public int EarlyCount
        {
            get { return earlyCount; }
            set
            {
                earlyCount = value;
                RaisePropertyChanged("EarlyCount");
            }
        }

        /// <summary>
        /// 请假总数
        /// </summary>
        private int leaveCount;
        /// <summary>
        /// It counts teachers whose day status is 请假 and is reset with the other totals before each
        /// query.
        /// </summary>
        public int LeaveCount
        {
            get { return leaveCount; }
            set
            {
                leaveCount = value;
                RaisePropertyChanged("LeaveCount");
            }
        }

        /// <summary>
        /// 加班总数
        /// </summary>
        private int overtimeCount;
        /// <summary>
        /// It counts teachers whose day status is 加班 and is reset before each query.
        /// </summary>
        public int OvertimeCount
        {
            get { return overtimeCount; }
            set
            {
                overtimeCount = value;
                RaisePropertyChanged("OvertimeCount");
            }
        }

        /// <summary>
        /// 出差总数
        /// </summary>
        private int travelCount;
        /// <summary>
        /// It counts teachers whose day status is 出差 and is reset before each query.
        /// </summary>
        public int TravelCount
        {
            get { return travelCount; }
            set
            {
                travelCount = value;
                RaisePropertyChanged("TravelCount");
            }
        }

        /// <summary>
        /// AllSelectedCommand copies this flag to every row, and SelectCommand recomputes it from
        /// the rows.
        /// </summary>
        private bool allSelected;
        public bool AllSelected
        {
            get { return allSelected; }
            set 
            { 
                allSelected = value;
                RaisePropertyChanged("AllSelected");
            }
        }


        #endregion

        #region command

        /// <summary>
        /// 页面视图加载完成事件
        /// </summary>
        public ICommand UCEveryDayAttendLoadedCommand
        {
            // The command parameter must be the UCEveryDayAttend view. The getter builds a new
            // RelayCommand on each read.
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // A parameter of another type throws InvalidCastException. A null parameter
                    // leaves the field null, and the FindName call below then throws.
                    ucEveryDayAttend = (UCEveryDayAttend)x;

                    // The view must contain an element named ixrovoProgressBar, because Init and
                    // LoadEveryAttendListAsync set its Visibility.
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucEveryDayAttend.FindName("ixrovoProgressBar");

                    // Each filter drop-down gets an Opened handler and a Closed handler. The
                    // Opened handler snapshots the current selection, and the Closed handler
                    // compares against it, so a query runs only when a different item was picked.
                    ucEveryDayAttend.cBoxDepartment.DropDownClosed += new EventHandler(cBoxDepartment_DropDownClosed);
                    ucEveryDayAttend.cBoxDepartment.DropDownOpened += new EventHandler(cBoxDepartment_DropDownOpened);
                    ucEveryDayAttend.cBoxClass.DropDownOpened += new EventHandler(cBoxClass_DropDownOpened);
                    ucEveryDayAttend.cBoxClass.DropDownClosed += new EventHandler(cBoxClass_DropDownClosed);
                    ucEveryDayAttend.cBoxGroup.DropDownOpened += new EventHandler(CBoxGroup_DropDownOpened);
                    ucEveryDayAttend.cBoxGroup.DropDownClosed += new EventHandler(CBoxGroup_DropDownClosed);
                    ucEveryDayAttend.cBoxWorkTime.DropDownOpened += new EventHandler(cBoxWorkTime_DropDownOpened);
                    ucEveryDayAttend.cBoxWorkTime.DropDownClosed += new EventHandler(cBoxWorkTime_DropDownClosed);
                    ucEveryDayAttend.cBoxStatus.DropDownOpened += new EventHandler(cBoxStatus_DropDownOpened);
                    ucEveryDayAttend.cBoxStatus.DropDownClosed += new EventHandler(cBoxStatus_DropDownClosed);

                    // Init is last because the loaders below rely on ucEveryDayAttend and
                    // ixrovoProgressBar already being set.
                    Init();
                });
            }
        }

        /// <summary>
        /// 上一天命令
        /// </summary>
        public ICommand PreviousDateRangeCommand
        {
            get
            {
                // It assigns through the property rather than the field, so the setter updates the
                // today label and reloads.
                return new RelayCommand(() =>
                {
                    SelectedDate = SelectedDate.AddDays(-1);
                });
            }
        }

        /// <summary>
        /// 下一天命令
        /// </summary>
        public ICommand NextDateRangeCommand
        {
            get
            {
                // It takes the same path as the previous-day command, one day forward. Nothing
                // here stops the date from moving past today.
                return new RelayCommand(() =>
                {
                    SelectedDate = SelectedDate.AddDays(1);
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand AllSelectedCommand
        {
            get
            {
                // It applies whatever AllSelected holds when the command runs. With no rows,
                // nothing changes.
                return new RelayCommand(() =>
                {
                    foreach (var model in TeacherAttendList)
                    {
                        model.IsSelected = AllSelected;
                    }
                });
            }
        }

        /// <summary>
        /// 单独选中
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                // The parameter is ignored. All returns true on an empty list, so with no rows
                // AllSelected becomes true. With three rows of which two are selected, it becomes
                // false.
                return new RelayCommand<object>((x) =>
                {
                    AllSelected = TeacherAttendList.All(p => p.IsSelected);
                });
            }
        }
        
        /// <summary>
        /// 分组命令
        /// </summary>
        public ICommand GroupCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The selected rows are captured before the dialog opens. These same row
                    // objects are sent to the server and updated after a successful change.
                    var selectedList = TeacherAttendList.Where(p => p.IsSelected).ToList();

                    if (selectedList != null && selectedList.Count > 0)
                    {
                        // GroupWindow receives the names joined with "、" and the count. For
                        // example, three selected teachers A, B and C give "A、B、C" and 3.
                        var groupWindow = new GroupWindow(string.Join("、", selectedList.Select(p => p.TeacherName)), selectedList.Count);
                        groupWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                        // Nothing is sent unless the dialog returns true.
                        if (groupWindow.ShowDialog().Value)
                        {
                            // The request moves every captured teacher into the group chosen in
                            // the dialog, for the configured school.
                            var p = new JoinAttendGroupModel()
                            {
                                AttendGroupId = groupWindow.SelectedAttendGroup.Id,
                                SchoolId = ConfigBase.SchoolId,
                                TeacherIds = selectedList.Select(t => t.TeacherId).ToList()
                            };

                            // A null or non-success response shows no message and leaves the rows
                            // as they are.
                            new UpdateTeacherAttendGroupHandler().PostWithJWTAsync(p, (result) =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // BeginInvoke queues the row updates and the message onto the
                                    // view's thread without blocking the callback.
                                    ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // result.Data is converted to a boolean. Only true updates
                                        // the rows and reports success; false shows 修改考勤分组失败.
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            foreach (var teacher in selectedList)
                                            {
                                                // An empty group Id shows "无" as the group name;
                                                // otherwise the chosen group's name is shown. Each
                                                // updated row is also unselected.
                                                teacher.AttendGroupName = string.IsNullOrEmpty(groupWindow.SelectedAttendGroup.Id) ? "无" : groupWindow.SelectedAttendGroup.DicName;
                                                teacher.IsSelected = false;
                                            }

                                            IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "修改考勤分组成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "修改考勤分组失败");
                                        }
                                    }));
                                }
                            });
                        }
                    }
                    else
                    {
                        // This branch runs when no row is selected, so no dialog opens.
                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "请选择教师");
                    }
                });
            }
        }

        /// <summary>
        /// 上午上班补签
        /// </summary>
        public ICommand FirstSignInCommand
        {
            get
            {
                // The parameter is the clicked row's TeacherAttendModel. The other five sign
                // commands follow this same sequence and differ only in the time slot, the sign
                // direction and the field written back.
                return new RelayCommand<object>((x) =>
                {
                    TeacherAttendModel model = (TeacherAttendModel)x;

                    // The dialog receives the teacher's name and the first slot's FirstStartTime.
                    ManualSignWindow manualWindow = new ManualSignWindow(model.TeacherName, model.EveryDayAttend.FirstStartTime);
                    manualWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    // If the dialog is cancelled, nothing is sent.
                    if (manualWindow.ShowDialog().Value)
                    {
                        // SignTime joins the viewed day in yyyy-MM-dd form, a space and the
                        // dialog's time text. A sign made while viewing an earlier day is
                        // therefore dated on that day, not on today. Each request gets a new Guid
                        // as its SignId.
                        var signModel = new AddTeacherSignModel
                        {
                            AdderId = ConfigBase.UserId,
                            TeacherId = model.TeacherId,
                            Note = manualWindow.Note,
                            SignId = Guid.NewGuid().ToString(),
                            SignTime = string.Format("{0} {1}", SelectedDate.ToString("yyyy-MM-dd"), manualWindow.SelectedTime),
                            SignType = (int)E_Sign_Type.SignIn,
                            TimeSlot = (int)E_Work_TimeSlot.One,
                            WorkTimeName = model.EveryDayAttend.WorkTimeName
                        };

                        // The callback marshals onto the view's Dispatcher before touching the
                        // row, the counters or a message box.
                        new SignTeacherHandler().PostWithJWTAsync(signModel, (result) =>
                        {
                            ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // result.Data is read as an int. A negative value shows 补签失败,
                                    // and zero or more is the new sign-in status for this slot.
                                    var signStatus = Convert.ToInt32(result.Data);
                                    if (signStatus >= 0)
                                    {
                                        // Only the first slot's sign-in status and time on this
                                        // row are written. The list is not reloaded.
                                        model.EveryDayAttend.FirstSign.SignInStatus = (E_SignIn_Status)signStatus;
                                        model.EveryDayAttend.FirstSign.SignInTime = manualWindow.SelectedTime;
                                        // The late total rises at once, without a new query.
                                        if (signStatus == (int)E_SignIn_Status.迟到)
                                        {
                                            BeLateCount++;
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 上午放学补签
        /// </summary>
        public ICommand FirstSignOutCommand
        {
            get
            {
                // This is the first-slot sign-out: the same flow as FirstSignInCommand, with
                // FirstEndTime given to the dialog.
                return new RelayCommand<object>((x) =>
                {
                    TeacherAttendModel model = (TeacherAttendModel)x;

                    ManualSignWindow manualWindow = new ManualSignWindow(model.TeacherName, model.EveryDayAttend.FirstEndTime);
                    manualWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (manualWindow.ShowDialog().Value)
                    {
                        // SignType is SignOut and TimeSlot is One. SignTime is built the same way,
                        // from the viewed day and the dialog's time.
                        var signModel = new AddTeacherSignModel
                        {
                            AdderId = ConfigBase.UserId,
                            TeacherId = model.TeacherId,
                            WorkTimeName = model.EveryDayAttend.WorkTimeName,
                            Note = manualWindow.Note,
                            SignId = Guid.NewGuid().ToString(),
                            SignTime = string.Format("{0} {1}", SelectedDate.ToString("yyyy-MM-dd"), manualWindow.SelectedTime),
                            SignType = (int)E_Sign_Type.SignOut,
                            TimeSlot = (int)E_Work_TimeSlot.One
                        };

                        new SignTeacherHandler().PostWithJWTAsync(signModel, (result) =>
                        {
                            ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // Non-negative results are cast to E_SignOut_Status and stored
                                    // on FirstSign. A 早退 result adds one to EarlyCount.
                                    var signStatus = Convert.ToInt32(result.Data);
                                    if (signStatus >= 0)
                                    {
                                        model.EveryDayAttend.FirstSign.SignOutStatus = (E_SignOut_Status)signStatus;
                                        model.EveryDayAttend.FirstSign.SignOutTime = manualWindow.SelectedTime;
                                        if (signStatus == (int)E_SignOut_Status.早退)
                                        {
                                            EarlyCount++;
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 下午上班补签
        /// </summary>
        public ICommand SecondSignInCommand
        {
            get
            {
                // This is the second-slot sign-in: the same flow, with SecondStartTime, TimeSlot
                // Two and SecondSign updated.
                return new RelayCommand<object>((x) =>
                {
                    TeacherAttendModel model = (TeacherAttendModel)x;

                    ManualSignWindow manualWindow = new ManualSignWindow(model.TeacherName, model.EveryDayAttend.SecondStartTime);
                    manualWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (manualWindow.ShowDialog().Value)
                    {
                        var signModel = new AddTeacherSignModel
                        {
                            AdderId = ConfigBase.UserId,
                            TeacherId = model.TeacherId,
                            WorkTimeName = model.EveryDayAttend.WorkTimeName,
                            Note = manualWindow.Note,
                            SignId = Guid.NewGuid().ToString(),
                            SignTime = string.Format("{0} {1}", SelectedDate.ToString("yyyy-MM-dd"), manualWindow.SelectedTime),
                            SignType = (int)E_Sign_Type.SignIn,
                            TimeSlot = (int)E_Work_TimeSlot.Two
                        };

                        new SignTeacherHandler().PostWithJWTAsync(signModel, (result) =>
                        {
                            ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // A non-negative value becomes SecondSign's sign-in status. A
                                    // negative value or a failed response shows 补签失败.
                                    var signStatus = Convert.ToInt32(result.Data);
                                    if (signStatus >= 0)
                                    {
                                        model.EveryDayAttend.SecondSign.SignInStatus = (E_SignIn_Status)signStatus;
                                        model.EveryDayAttend.SecondSign.SignInTime = manualWindow.SelectedTime;
                                        if (signStatus == (int)E_SignIn_Status.迟到)
                                        {
                                            BeLateCount++;
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 下午放学补签
        /// </summary>
        public ICommand SecondSignOutCommand
        {
            get
            {
                // This is the second-slot sign-out, with SecondEndTime, SignType SignOut and
                // TimeSlot Two.
                return new RelayCommand<object>((x) =>
                {
                    TeacherAttendModel model = (TeacherAttendModel)x;

                    ManualSignWindow manualWindow = new ManualSignWindow(model.TeacherName, model.EveryDayAttend.SecondEndTime);
                    manualWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (manualWindow.ShowDialog().Value)
                    {
                        var signModel = new AddTeacherSignModel
                        {
                            AdderId = ConfigBase.UserId,
                            TeacherId = model.TeacherId,
                            WorkTimeName = model.EveryDayAttend.WorkTimeName,
                            Note = manualWindow.Note,
                            SignId = Guid.NewGuid().ToString(),
                            SignTime = string.Format("{0} {1}", SelectedDate.ToString("yyyy-MM-dd"), manualWindow.SelectedTime),
                            SignType = (int)E_Sign_Type.SignOut,
                            TimeSlot = (int)E_Work_TimeSlot.Two
                        };

                        new SignTeacherHandler().PostWithJWTAsync(signModel, (result) =>
                        {
                            ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // A non-negative value becomes SecondSign's sign-out status,
                                    // and 早退 adds to EarlyCount.
                                    var signStatus = Convert.ToInt32(result.Data);
                                    if (signStatus >= 0)
                                    {
                                        model.EveryDayAttend.SecondSign.SignOutStatus = (E_SignOut_Status)signStatus;
                                        model.EveryDayAttend.SecondSign.SignOutTime = manualWindow.SelectedTime;
                                        if (signStatus == (int)E_SignOut_Status.早退)
                                        {
                                            EarlyCount++;
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 晚上上班补签
        /// </summary>
        public ICommand ThirdSignInCommand
        {
            get
            {
                // This is the third-slot sign-in, with ThirdStartTime, TimeSlot Three and
                // ThirdSign updated.
                return new RelayCommand<object>((x) =>
                {
                    TeacherAttendModel model = (TeacherAttendModel)x;

                    ManualSignWindow manualWindow = new ManualSignWindow(model.TeacherName, model.EveryDayAttend.ThirdStartTime);
                    manualWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (manualWindow.ShowDialog().Value)
                    {
                        var signModel = new AddTeacherSignModel
                        {
                            AdderId = ConfigBase.UserId,
                            TeacherId = model.TeacherId,
                            WorkTimeName = model.EveryDayAttend.WorkTimeName,
                            Note = manualWindow.Note,
                            SignId = Guid.NewGuid().ToString(),
                            SignTime = string.Format("{0} {1}", SelectedDate.ToString("yyyy-MM-dd"), manualWindow.SelectedTime),
                            SignType = (int)E_Sign_Type.SignIn,
                            TimeSlot = (int)E_Work_TimeSlot.Three
                        };

                        new SignTeacherHandler().PostWithJWTAsync(signModel, (result) =>
                        {
                            ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // A non-negative value becomes ThirdSign's sign-in status, and
                                    // 迟到 adds to BeLateCount.
                                    var signStatus = Convert.ToInt32(result.Data);
                                    if (signStatus >= 0)
                                    {
                                        model.EveryDayAttend.ThirdSign.SignInStatus = (E_SignIn_Status)signStatus;
                                        model.EveryDayAttend.ThirdSign.SignInTime = manualWindow.SelectedTime;
                                        if (signStatus == (int)E_SignIn_Status.迟到)
                                        {
                                            BeLateCount++;
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 晚上放学补签
        /// </summary>
        public ICommand ThirdSignOutCommand
        {
            get
            {
                // This is the third-slot sign-out, with ThirdEndTime, SignType SignOut and
                // TimeSlot Three.
                return new RelayCommand<object>((x) =>
                {
                    TeacherAttendModel model = (TeacherAttendModel)x;

                    ManualSignWindow manualWindow = new ManualSignWindow(model.TeacherName, model.EveryDayAttend.ThirdEndTime);
                    manualWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (manualWindow.ShowDialog().Value)
                    {
                        var signModel = new AddTeacherSignModel
                        {
                            AdderId = ConfigBase.UserId,
                            TeacherId = model.TeacherId,
                            WorkTimeName = model.EveryDayAttend.WorkTimeName,
                            Note = manualWindow.Note,
                            SignId = Guid.NewGuid().ToString(),
                            SignTime = string.Format("{0} {1}", SelectedDate.ToString("yyyy-MM-dd"), manualWindow.SelectedTime),
                            SignType = (int)E_Sign_Type.SignOut,
                            TimeSlot = (int)E_Work_TimeSlot.Three
                        };

                        new SignTeacherHandler().PostWithJWTAsync(signModel, (result) =>
                        {
                            ucEveryDayAttend.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // A non-negative value becomes ThirdSign's sign-out status,
                                    // and 早退 adds to EarlyCount.
                                    var signStatus = Convert.ToInt32(result.Data);
                                    if (signStatus >= 0)
                                    {
                                        model.EveryDayAttend.ThirdSign.SignOutStatus = (E_SignOut_Status)signStatus;
                                        model.EveryDayAttend.ThirdSign.SignOutTime = manualWindow.SelectedTime;
                                        if (signStatus == (int)E_SignOut_Status.早退)
                                        {
                                            EarlyCount++;
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "补签失败");
                                }
                            }));
                        });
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
                // It reruns the day query with the current filters, date and SearchKey.
                return new RelayCommand(() =>
                {
                    LoadEveryAttendListAsync();
                });
            }
        }

        /// <summary>
        /// 请假命令
        /// </summary>
        public ICommand AddLeaveRecordCommand
        {
            get
            {
                // With a row as the parameter, the window receives that teacher's id; without one,
                // it receives string.Empty.
                return new RelayCommand<object>((x) =>
                {
                    string teacherId = string.Empty;
                    if (x != null)
                    {
                        teacherId = ((TeacherAttendModel)x).TeacherId;
                    }

                    var recordWindow = new AddLeaveRecordWindow(teacherId);
                    recordWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    // After a confirmed dialog the list is reloaded, so the new status and totals
                    // appear. The success message appears as soon as the reload has started, not
                    // after it finishes.
                    if (recordWindow.ShowDialog().Value)
                    {
                        LoadEveryAttendListAsync();
                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "新增请假记录成功");
                    }
                });
            }
        }

        /// <summary>
        /// 加班记录
        /// </summary>
        public ICommand AddOvertimeRecordCommand
        {
            get
            {
                // It differs from AddTravelRecordCommand only in passing 0 instead of 1 as
                // AddAttendRecordWindow's first argument, and in the message.
                return new RelayCommand<object>((x) =>
                {
                    string teacherId = string.Empty;
                    if (x != null)
                    {
                        teacherId = ((TeacherAttendModel)x).TeacherId;
                    }

                    var recordWindow = new AddAttendRecordWindow(0, teacherId);
                    recordWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (recordWindow.ShowDialog().Value)
                    {
                        LoadEveryAttendListAsync();
                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "新增加班记录成功");
                    }
                });
            }
        }

        /// <summary>
        /// 新增出差记录
        /// </summary>
        public ICommand AddTravelRecordCommand
        {
            get
            {
                // It follows the same flow as AddOvertimeRecordCommand, with 1 as
                // AddAttendRecordWindow's first argument.
                return new RelayCommand<object>((x) =>
                {
                    string teacherId = string.Empty;
                    if (x != null)
                    {
                        teacherId = ((TeacherAttendModel)x).TeacherId;
                    }

                    var recordWindow = new AddAttendRecordWindow(1, teacherId);
                    recordWindow.Owner = Window.GetWindow(ucEveryDayAttend);
                    if (recordWindow.ShowDialog().Value)
                    {
                        LoadEveryAttendListAsync();
                        IxroVoMessageBox.Show(Window.GetWindow(ucEveryDayAttend), "新增出差记录成功");
                    }
                });
            }
        }

        #endregion

        #region method

        /// <summary>
        /// It records the selection when the list opens, for comparison when it closes.
        /// </summary>
        private void cBoxDepartment_DropDownOpened(object sender, EventArgs e)
        {
            department = selectedDepartment;
        }

        /// <summary>
        /// It reloads only when a non-null item differs from the snapshot by Equals. Opening and
        /// closing without a change, or a null selection, starts no query.
        /// </summary>
        private void cBoxDepartment_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedDepartment != null && !selectedDepartment.Equals(department))
            {
                LoadEveryAttendListAsync();
            }
        }

        /// <summary>
        /// This is the class drop-down's version of the same check, against oldClass.
        /// </summary>
        private void cBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedClass != null && !selectedClass.Equals(oldClass))
            {
                LoadEveryAttendListAsync();
            }
        }

        private void cBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }

        /// <summary>
        /// This is the group drop-down's check, against the snapshot in group.
        /// </summary>
        private void CBoxGroup_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedAttendGroup != null && !selectedAttendGroup.Equals(group))
            {
                LoadEveryAttendListAsync();
            }
        }

        private void CBoxGroup_DropDownOpened(object sender, EventArgs e)
        {
            group = selectedAttendGroup;
        }

        /// <summary>
        /// This is the work-time drop-down's check, against worktime.
        /// </summary>
        private void cBoxWorkTime_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedWorkTime != null && !selectedWorkTime.Equals(worktime))
            {
                LoadEveryAttendListAsync();
            }
        }

        private void cBoxWorkTime_DropDownOpened(object sender, EventArgs e)
        {
            worktime = selectedWorkTime;
        }

        /// <summary>
        /// This is the status drop-down's check, against status.
        /// </summary>
        private void cBoxStatus_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedAttendStatus != null && !selectedAttendStatus.Equals(status))
            {
                LoadEveryAttendListAsync();
            }
        }

        private void cBoxStatus_DropDownOpened(object sender, EventArgs e)
        {
            status = selectedAttendStatus;
        }

        /// <summary>
        /// These are selection snapshots taken by the DropDownOpened handlers. Each one is read
        /// only by the matching DropDownClosed handler.
        /// </summary>
        private DicModel department;
        private DicModel oldClass;
        private DicModel group;
        private DicModel worktime;
        private DicModel status;

        /// <summary>
        /// It runs the loaders one after another on a Task chain. Each loader blocks on
        /// Dispatcher.Invoke, so its selection is set before the next step. LoadEveryAttendList
        /// therefore sees the first entry of every filter.
        /// </summary>
        private void Init()
        {
            // ContinueWith with default options runs after the previous step whatever its outcome,
            // so a step that throws does not stop the later steps. A cancelled
            // ConfigBase.CancellationToken cancels the steps that take it.
            Task.Factory.StartNew(() =>
                {
                    LoadDepartmentList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadClassList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadAttendGroupList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadWorkTimeList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadAttendStatusList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    // The synchronous loader is called here on the worker thread.
                    // LoadEveryAttendListAsync writes bound controls and collections directly, so
                    // it belongs on the UI thread.
                    LoadEveryAttendList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    // This last continuation takes no token. The progress bar is therefore
                    // collapsed even after cancellation or a failed step.
                    ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// 加载部门列表
        /// </summary>
        private void LoadDepartmentList()
        {
            // This is a blocking GET on the Init worker thread.
            HttpResponseModel result = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true).GetWithJWT();

            // On failure, the existing list and selection are left as they were.
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                var objList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                {
                    // The clear and the refill happen in one Invoke, so the bound combo box is
                    // never shown a mix of old and new items.
                    DepartmentList.Clear();

                    if (objList != null && objList.Count > 0)
                    {
                        foreach (var obj in objList)
                        {
                            DepartmentList.Add(obj);
                        }

                        // Selecting the first entry goes through the setter, which only notifies,
                        // so it starts no extra query during Init.
                        SelectedDepartment = DepartmentList[0];//赋初始值
                    }
                }));
            }
        }

        private void LoadClassList()
        {
            // Classes are requested for ConfigBase.CurrentYearId rather than for the school.
            HttpResponseModel result = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true).GetWithJWT();

            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                var objList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                {
                    ClassList.Clear();

                    if (objList != null && objList.Count > 0)
                    {
                        foreach (var obj in objList)
                        {
                            ClassList.Add(obj);
                        }

                        // An empty result clears the list but leaves SelectedClass as it was.
                        SelectedClass = ClassList[0];//赋初始值
                    }
                }));
            }
        }

        private void LoadAttendGroupList()
        {
            // Groups are requested for both the school and the current user.
            HttpResponseModel result = new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, true).GetWithJWT();

            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                var objList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                {
                    AttendGroupList.Clear();

                    if (objList != null && objList.Count > 0)
                    {
                        foreach (var obj in objList)
                        {
                            AttendGroupList.Add(obj);
                        }

                        // The first returned group becomes the filter used by the day query that
                        // ends Init.
                        SelectedAttendGroup = AttendGroupList[0];//赋初始值
                    }
                }));
            }
        }

        private void LoadWorkTimeList()
        {
            // Work times are requested for the configured school.
            HttpResponseModel result = new GetWorkTimeListForFilterHandler(ConfigBase.SchoolId, true).GetWithJWT();

            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                var objList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                {
                    WorkTimeList.Clear();

                    if (objList != null && objList.Count > 0)
                    {
                        foreach (var obj in objList)
                        {
                            WorkTimeList.Add(obj);
                        }

                        // The first returned work time becomes the initial filter value.
                        SelectedWorkTime = WorkTimeList[0];//赋初始值
                    }
                }));
            }
        }

        private void LoadAttendStatusList()
        {
            // The five entries are fixed: 全部 with string.Empty as its Id, then the four day
            // statuses. Each status has its enum number as a string Id and its enum name as
            // display text.
            List<DicModel> list = new List<DicModel>
            {
                new DicModel(){ Id = string.Empty, DicName = "全部" },
                new DicModel(){ Id = ((int)E_Attend_Status.正常).ToString(), DicName = E_Attend_Status.正常.ToString() },
                new DicModel(){ Id = ((int)E_Attend_Status.请假).ToString(), DicName = E_Attend_Status.请假.ToString() },
                new DicModel(){ Id = ((int)E_Attend_Status.加班).ToString(), DicName = E_Attend_Status.加班.ToString() },
                new DicModel(){ Id = ((int)E_Attend_Status.出差).ToString(), DicName = E_Attend_Status.出差.ToString() }
            };

            ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
            {
                AttendStatusList.Clear();

                // The list always has five entries here, so after Init the first entry, 全部, is
                // always selected.
                if (list != null && list.Count > 0)
                {
                    foreach (var str in list)
                    {
                        AttendStatusList.Add(str);
                    }

                    SelectedAttendStatus = AttendStatusList[0];//赋初始值
                }
            }));
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadEveryAttendListAsync()
        {
            // Callers in this class reach this method from commands, the SelectedDate setter and
            // drop-down events. It writes the progress bar and bound collections directly on that
            // calling thread.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // Rows and totals of the previous query are cleared first, so a failed load shows none.
            TeacherAttendList.Clear();
            // The chained assignment resets all five totals through their setters, so each one
            // raises its notification.
            BeLateCount = EarlyCount = LeaveCount = OvertimeCount = TravelCount = 0;

            // This task takes no cancellation token. Two quick date changes run two queries, and
            // since each result clears the list before adding, whichever arrives last decides the
            // rows shown.
            Task.Factory.StartNew(() =>
            {
                LoadEveryAttendList();
            })
            .ContinueWith((t) =>
            {
                // It runs after the query task ends, whatever its outcome, so the bar is collapsed
                // even if the query throws.
                ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private void LoadEveryAttendList()
        {
            // Each null selection is sent as string.Empty for that filter, while SearchKey and
            // SelectedDate are sent as they are. The properties are read on the worker thread
            // after Init or the UI thread has set them.
            var result = new GetAttendListByDayHandler(ConfigBase.SchoolId, SelectedDepartment==null?string.Empty:SelectedDepartment.Id, SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id, SelectedWorkTime == null ? string.Empty : SelectedWorkTime.Id, SelectedAttendStatus == null ? string.Empty : SelectedAttendStatus.Id, ConfigBase.UserId, SearchKey, SelectedDate).GetWithJWT();
            // On failure nothing below runs, and no message is shown.
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                // Deserialization happens off the UI thread; only the list filling and counting
                // run inside Invoke.
                var list = JsonHelper.ToObject<List<TeacherAttendModel>>(result.Data.ToString());
                ucEveryDayAttend.Dispatcher.Invoke(new Action(() =>
                {
                    // The rows and totals are reset again here because Init calls this method
                    // directly, without the reset done by LoadEveryAttendListAsync.
                    TeacherAttendList.Clear();
                    BeLateCount = 0;
                    EarlyCount = 0;
                    LeaveCount = 0;
                    OvertimeCount = 0;
                    TravelCount = 0;
                    if (list != null && list.Count > 0)
                    {
                        foreach (var obj in list)
                        {
                            TeacherAttendList.Add(obj);
                            // Each teacher adds to at most one of the leave, overtime and travel
                            // totals, chosen by AttendStatus. Only 正常 rows are checked for late
                            // and early signs, and any other status adds to no total.
                            switch (obj.EveryDayAttend.AttendStatus)
                            {
                                case E_Attend_Status.正常:
                                    {
                                        // A teacher is counted once even when several slots are
                                        // late. For example, 迟到 in both the first and second slots
                                        // adds one. Null slots are skipped.
                                        if ((obj.EveryDayAttend.FirstSign != null && obj.EveryDayAttend.FirstSign.SignInStatus == E_SignIn_Status.迟到) || (obj.EveryDayAttend.SecondSign != null && obj.EveryDayAttend.SecondSign.SignInStatus == E_SignIn_Status.迟到) || (obj.EveryDayAttend.ThirdSign != null && obj.EveryDayAttend.ThirdSign.SignInStatus == E_SignIn_Status.迟到))
                                        {
                                            BeLateCount++;
                                        }

                                        // The same once-per-teacher rule applies to 早退 sign-outs
                                        // across the three slots.
                                        if ((obj.EveryDayAttend.FirstSign != null && obj.EveryDayAttend.FirstSign.SignOutStatus == E_SignOut_Status.早退) || (obj.EveryDayAttend.SecondSign != null && obj.EveryDayAttend.SecondSign.SignOutStatus == E_SignOut_Status.早退) || (obj.EveryDayAttend.ThirdSign != null && obj.EveryDayAttend.ThirdSign.SignOutStatus == E_SignOut_Status.早退))
                                        {
                                            EarlyCount++;
                                        }
                                    }
                                    break;
                                case E_Attend_Status.请假:
                                    LeaveCount++;
                                    break;
                                case E_Attend_Status.加班:
                                    OvertimeCount++;
                                    break;
                                case E_Attend_Status.出差:
                                    TravelCount++;
                                    break;
                            }
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
