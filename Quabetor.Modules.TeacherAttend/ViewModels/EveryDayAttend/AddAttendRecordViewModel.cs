/*
 * Backs a dialog that adds overtime or travel attendance records for one or more teachers.
 * AddAttendRecordWindowLoadedCommand must run first. It stores the window, creates the
 * cancellation source and starts a background load of the teacher list, whose results are applied
 * on the window's dispatcher. Typing a search key filters the loaded teachers into TeacherList.
 * Selecting or deleting a teacher keeps SelectedTeachers in step with each item's IsSelected flag.
 * OKCommand checks the selection, dates and duration, then posts the record through the handler
 * chosen by the window's DataType and closes the dialog when the server reports success.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.EveryDayAttend;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.EveryDayAttend
{
    /// <summary>
    /// 新增加班/出差记录
    /// </summary>
    public class AddAttendRecordViewModel : ViewModelBase
    {
        #region 成员
        /// <summary>
        /// Both dates start at today's midnight, which matches the initial Duration of "1" for a
        /// one-day range.
        /// </summary>
        private DateTime startDate = DateTime.Now.Date;

        private DateTime endDate = DateTime.Now.Date;

        private string duration = "1";

        /// <summary>
        /// Null until the loaded command runs; SearchKey skips filtering while it is null, and
        /// CloseCommand and OKCommand dereference it, so they need the loaded command to have run.
        /// </summary>
        private AddAttendRecordWindow addAttendRecordWindow;

        /// <summary>
        /// Full unfiltered list from the server, assigned on the dispatcher; FilterTeacherList
        /// searches this list while TeacherList holds the current filtered view.
        /// </summary>
        private List<DicModel> allTeacherList;

        /// <summary>
        /// Cancelled and replaced by each FilterTeacherList call; the token of the new source goes
        /// to the new filter task, so an older filter task that has not started yet is not run.
        /// </summary>
        private CancellationTokenSource cancellationToken;

        /// <summary>
        /// Holds the same DicModel instances as allTeacherList and SelectedTeachers, so an
        /// IsSelected change made through one list shows in the others.
        /// </summary>
        private ObservableCollection<DicModel> teacherList;

        private ObservableCollection<DicModel> selectedTeachers;

        private string note;

        private string searchKey;

        private string dataType;
        #endregion

        #region 属性
        /// <summary>
        /// 教师列表
        /// </summary>
        public ObservableCollection<DicModel> TeacherList
        {
            get
            {
                // Created on first access, so bindings and the loaders can use it before any data
                // arrives; the shown code never replaces the instance, only clears and refills it.
                if (teacherList == null)
                {
                    teacherList = new ObservableCollection<DicModel>();
                }
                return teacherList;
            }
        }

        /// <summary>
        /// 已选教师列表
        /// </summary>
        public ObservableCollection<DicModel> SelectedTeachers
        {
            get
            {
                if (selectedTeachers == null)
                {
                    selectedTeachers = new ObservableCollection<DicModel>();
                }
                return selectedTeachers;
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
                RaisePropertyChanged("StartDate");

                // Duration counts both ends inclusively, so the same start and end day gives "1",
                // and 3rd to 5th gives 5 - 3 + 1 = "3". When the range is invalid, Duration keeps
                // its last value and only a message is shown; the bad date is still stored, and
                // OKCommand refuses it.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue
                    && startDate.Date <= endDate.Date)
                {
                    this.Duration = (endDate.Subtract(startDate).Days + 1).ToString();
                }
                else
                {
                    IxroVoMessageBox.Show(addAttendRecordWindow, "请选择合适的时间范围");
                }
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
                RaisePropertyChanged("EndDate");

                // Same inclusive day count as StartDate; an EndDate before StartDate is still
                // stored and the message is shown.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue
                    && startDate.Date <= endDate.Date)
                {
                    this.Duration = (endDate.Subtract(startDate).Days + 1).ToString();
                }
                else
                {
                    IxroVoMessageBox.Show(addAttendRecordWindow, "请选择合适的时间范围");
                }
            }
        }

        /// <summary>
        /// 时长
        /// </summary>
        public string Duration
        {
            get
            {
                return duration;
            }
            set
            {
                // Set by the date setters and also editable as text; OKCommand parses it as a
                // double, so a fractional value typed by hand is accepted.
                duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
                RaisePropertyChanged("Note");
            }
        }

        /// <summary>
        /// 搜索教师姓名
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
                RaisePropertyChanged("SearchKey");

                // After the window is loaded, every change opens the teacher popup and refilters,
                // including the reset to empty done by SelectTeacherCommand, which brings back the
                // full list.
                if (addAttendRecordWindow != null)
                {
                    addAttendRecordWindow.popTeacher.IsOpen = true;

                    FilterTeacherList(searchKey);
                }
            }
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get => dataType; set
            {
                // Holds the display label derived from the window's numeric DataType.
                dataType = value;
                RaisePropertyChanged("DataType");
            }
        }
        #endregion

        #region 命令
        public ICommand AddAttendRecordWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The command parameter must be the AddAttendRecordWindow itself; any other
                    // object makes the cast throw.
                    addAttendRecordWindow = (AddAttendRecordWindow)x;

                    // Created before any search can run, because FilterTeacherList cancels the
                    // current source without a null check.
                    cancellationToken = new CancellationTokenSource();

                    // 0 means overtime and any other value means travel; OKCommand branches on the
                    // same window value to pick the handler and the failure message.
                    if (addAttendRecordWindow.DataType == 0)
                    {
                        this.DataType = "加班";
                    }
                    else
                    {
                        this.DataType = "出差";
                    }
                    // Init returns at once; until the teachers arrive, allTeacherList is null and
                    // searches do nothing.
                    this.Init();
                });
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() => {

                    addAttendRecordWindow.DialogResult = false;
                });
            }
        }

        /// <summary>
        /// 选择教师
        /// </summary>
        public ICommand SelectTeacherCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The item's IsSelected value when the command runs decides the action: true
                    // adds it to SelectedTeachers, false removes it.
                    DicModel dicModel = (DicModel)x;
                    if (dicModel.IsSelected)
                    {
                        SelectedTeachers.Add(dicModel);
                        // Clearing the key goes through the SearchKey setter, which refilters to
                        // the full list.
                        this.SearchKey = string.Empty;
                    }
                    else
                    {
                        SelectedTeachers.Remove(dicModel);
                    }
                });
            }
        }

        /// <summary>
        /// 删除教师
        /// </summary>
        public ICommand DeleteTeacherCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {

                    DicModel dicModel = (DicModel)x;
                    // Clearing the flag as well as removing the item leaves the row in TeacherList
                    // shown as unselected, since it is the same instance.
                    dicModel.IsSelected = false;
                    SelectedTeachers.Remove(dicModel);

                });
            }
        }

        /// <summary>
        /// 确定事件
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                // Checks run in order: teachers, date range, then duration; the first failure
                // shows its message and nothing is sent.
                return new RelayCommand(() => {

                    if (SelectedTeachers.Count == 0)
                    {
                        IxroVoMessageBox.Show(addAttendRecordWindow, "请选择教师");
                        return;
                    }
                    // A range left invalid after the date message is refused here.
                    if (StartDate.Date > EndDate.Date)
                    {
                        IxroVoMessageBox.Show(addAttendRecordWindow, "请选择合适的时间范围");
                        return;
                    }
                    // Empty, blank or non-numeric text is rejected here.
                    double duration;
                    if (string.IsNullOrWhiteSpace(Duration) || !double.TryParse(Duration, out duration))
                    {
                        IxroVoMessageBox.Show(addAttendRecordWindow, "请输入时长");
                        return;
                    }

                    // AdderId is the current user, and TeacherIds lists the Ids in the order the
                    // teachers were selected.
                    AddAttendRecordModel addAttendRecordModel = new AddAttendRecordModel()
                    {
                        AdderId = ConfigBase.UserId,
                        EndDate = EndDate,
                        Duration = duration,
                        Note = this.Note,
                        StartDate = StartDate,
                        TeacherIds = SelectedTeachers.Select((p) => { return p.Id; }).ToList(),
                    };

                    HttpRequestHandler httpRequestHandler = null;
                    // The window's DataType of 0 posts to the overtime handler and any other value
                    // posts to the travel handler.
                    if (addAttendRecordWindow.DataType == 0)
                    {
                        httpRequestHandler = new AddOvertimeRecordHandler();
                    }
                    else
                    {
                        httpRequestHandler = new AddTravelRecordHandler();
                    }
                    // PostWithJWT returns the response directly, so the command waits for it
                    // before going on.
                    HttpResponseModel httpResponseModel = httpRequestHandler.PostWithJWT(addAttendRecordModel);

                    // A null response or a status other than 1 leaves the dialog open with no
                    // message.
                    if (httpResponseModel != null && httpResponseModel.ResponseStatus == 1)
                    {

                        // Data is read as a boolean: true closes the dialog with a true result,
                        // and false shows the failure text for the current record type.
                        if (Convert.ToBoolean(httpResponseModel.Data))
                        {
                            addAttendRecordWindow.DialogResult = true;
                        }
                        else
                        {
                            if (addAttendRecordWindow.DataType == 0)
                            {
                                IxroVoMessageBox.Show(addAttendRecordWindow, "新增加班记录失败");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(addAttendRecordWindow, "新增出差记录失败");
                            }
                        }
                    }
                });
            }
        }
        #endregion

        #region 方法
        private void Init()
        {
            // LoadTeacherList runs on a thread-pool task so the HTTP call does not hold the
            // window; the task is not awaited.
            Task.Factory.StartNew(LoadTeacherList);
        }

        /// <summary>
        /// 加载教师列表
        /// </summary>
        private void LoadTeacherList()
        {

            // The request uses the school and user Ids from ConfigBase.
            GetTeacherListForSelectHandler getTeacherListForAttendHandler =
                    new GetTeacherListForSelectHandler(ConfigBase.SchoolId, ConfigBase.UserId);

            HttpResponseModel httpResponseModel = getTeacherListForAttendHandler.GetWithJWT();

            if (httpResponseModel != null
                    && httpResponseModel.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<DicModel>>(httpResponseModel.Data.ToString());

                // Collections bound to the view are changed only on the window's dispatcher;
                // Invoke holds this task until the update finishes.
                addAttendRecordWindow.Dispatcher.Invoke(new Action(() => {

                    // Assigned on the UI thread, the same thread the SearchKey setter runs on, so
                    // FilterTeacherList sees either null or the complete list.
                    allTeacherList = result;
                    TeacherList.Clear();
                    if (result != null && result.Count > 0)
                    {
                        foreach (var item in result)
                        {
                            TeacherList.Add(item);

                            // A teacher whose Id equals the window's TeacherId is preselected and
                            // added to SelectedTeachers; an empty TeacherId preselects no one.
                            if (!string.IsNullOrEmpty(addAttendRecordWindow.TeacherId) && item.Id == addAttendRecordWindow.TeacherId)
                            {
                                item.IsSelected = true;
                                SelectedTeachers.Add(item);
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 过滤教师列表
        /// </summary>
        /// <param name="inputKey">输入条件</param>
        private void FilterTeacherList(string inputKey)
        {
            // With no loaded teachers the call does nothing and TeacherList stays as it was.
            if (allTeacherList != null && allTeacherList.Count > 0)
            {
                cancellationToken.Cancel();

                cancellationToken = new CancellationTokenSource();

                Task.Factory.StartNew(() => {

                    // A blank key yields the whole list. Otherwise a teacher matches when the
                    // abbreviation of DicName starts with the lower-cased key, or when DicName
                    // contains the key as typed. For the key "Ab", the abbreviation must start
                    // with "ab", while the name test stays case-sensitive.
                    var result = string.IsNullOrWhiteSpace(inputKey) ? allTeacherList : allTeacherList.Where((p) => {

                        return SpellHelper.GetAbbreviation(p.DicName).StartsWith(inputKey.ToLower())
                            || p.DicName.Contains(inputKey);

                    }).ToList();

                    // The refill runs on the dispatcher because TeacherList is bound to the view.
                    addAttendRecordWindow.Dispatcher.Invoke(new Action(() => {
                        TeacherList.Clear();
                        if (result != null && result.Count > 0)
                        {
                            foreach (var item in result)
                            {
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    TeacherList.Add(item);
                                }
                            }
                        }
                    }));
                }, cancellationToken.Token);
            }
        }
        #endregion
    }
}
