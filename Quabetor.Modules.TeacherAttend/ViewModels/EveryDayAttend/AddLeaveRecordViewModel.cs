/*
 * Backs a dialog that adds leave records for one or more teachers.
 * AddLeaveRecordWindowLoadedCommand must run first. It stores the window, creates the cancellation
 * source and calls Init, which loads leave types and then teachers on background tasks, each
 * applying its results on the window's dispatcher. Searching filters the loaded teachers into
 * TeacherList, and selecting or deleting a teacher keeps SelectedTeachers in step with each item's
 * IsSelected flag. OKCommand checks the teachers, the date range, the leave type and the duration,
 * then posts an AddLeaveRecordModel built from the first selected leave type and closes the dialog
 * when the server reports success.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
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
    /// 新增请假记录
    /// </summary>
    public class AddLeaveRecordViewModel : ViewModelBase
    {
        #region 成员
        /// <summary>
        /// Both dates start at today's midnight, which matches the initial Duration of "1".
        /// </summary>
        private DateTime startDate = DateTime.Now.Date;

        private DateTime endDate = DateTime.Now.Date;

        private string duration = "1";

        /// <summary>
        /// Null until the loaded command runs; SearchKey skips filtering while it is null, and the
        /// commands that use the window need the loaded command to have run.
        /// </summary>
        private AddLeaveRecordWindow addLeaveRecordWindow;

        /// <summary>
        /// Full unfiltered teacher list, assigned on the dispatcher and searched by
        /// FilterTeacherList.
        /// </summary>
        private List<DicModel> allTeacherList;

        /// <summary>
        /// Cancelled and replaced by each FilterTeacherList call; an older filter task that has not
        /// started yet is not run.
        /// </summary>
        private CancellationTokenSource cancellationToken;

        private ObservableCollection<DicModel> teacherList;

        private ObservableCollection<DicModel> selectedTeachers;

        /// <summary>
        /// Null until LoadLeaveTypeList succeeds; OKCommand reads IsSelected on these items and
        /// uses the first one that is set.
        /// </summary>
        private List<DicModel> leaveTypeList;

        private string note;

        private string searchKey;
        #endregion

        #region 属性
        /// <summary>
        /// 教师列表
        /// </summary>
        public ObservableCollection<DicModel> TeacherList {
            get {
                // Created on first access; the shown code only clears and refills it, so bindings
                // keep the same instance.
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
        /// 请假类别
        /// </summary>
        public List<DicModel> LeaveTypeList
        {
            get
            {
                return leaveTypeList;
            }
            set
            {
                leaveTypeList = value;
                // The whole list is replaced rather than changed in place, so the change notice is
                // what lets the view pick up the loaded types.
                RaisePropertyChanged("LeaveTypeList");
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

                // Duration counts both ends inclusively: the same day gives "1", and 10th to 12th
                // gives "3". An invalid range keeps the old Duration and only shows a message;
                // OKCommand refuses it.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue
                    && startDate.Date <= endDate.Date)
                {
                    this.Duration = (endDate.Subtract(startDate).Days + 1).ToString();
                }
                else
                {
                    IxroVoMessageBox.Show(addLeaveRecordWindow, "请选择合适的时间范围");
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
                    IxroVoMessageBox.Show(addLeaveRecordWindow, "请选择合适的时间范围");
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
                // double.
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

                // After the window is loaded, every change opens the teacher popup and refilters;
                // an empty key brings back the full list.
                if (addLeaveRecordWindow != null)
                {
                    addLeaveRecordWindow.popTeacher.IsOpen = true;
                    FilterTeacherList(searchKey);
                }
            }
        }
        #endregion
        #region 命令
        public ICommand AddLeaveRecordWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The command parameter must be the AddLeaveRecordWindow itself; any other
                    // object makes the cast throw.
                    addLeaveRecordWindow = (AddLeaveRecordWindow)x;

                    // Created before any search can run, because FilterTeacherList cancels the
                    // current source without a null check.
                    cancellationToken = new CancellationTokenSource();

                    this.Init();
                });
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() => {

                    addLeaveRecordWindow.DialogResult = false;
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
                    DicModel dicModel = (DicModel)x;
                    // The item's IsSelected value when the command runs decides the action: true
                    // adds it to SelectedTeachers, false removes it.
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
                return new RelayCommand(() => {

                    // Checks run in order: teachers, date range, leave type, then duration; the
                    // first failure shows its message and nothing is sent.
                    if (SelectedTeachers.Count == 0)
                    {
                        IxroVoMessageBox.Show(addLeaveRecordWindow, "请选择教师");
                        return;
                    }
                    // A range left invalid after the date message is refused here.
                    if (StartDate.Date > EndDate.Date)
                    {
                        IxroVoMessageBox.Show(addLeaveRecordWindow, "请选择合适的时间范围");
                        return;
                    }
                    // LeaveTypeList stays null until the leave types have loaded, so a missing list
                    // counts as no leave type selected.
                    if (this.LeaveTypeList == null || this.LeaveTypeList.All((p) => !p.IsSelected))
                    {
                        IxroVoMessageBox.Show(addLeaveRecordWindow, "请选择请假类型");
                        return;
                    }
                    double leaveDuration;
                    // Empty, blank or non-numeric text is rejected; the parsed value becomes
                    // LeaveDuration.
                    if (string.IsNullOrWhiteSpace(Duration) || !double.TryParse(Duration, out leaveDuration))
                    {
                        IxroVoMessageBox.Show(addLeaveRecordWindow, "请输入时长");
                        return;
                    }

                    // The leave-type check above ensures at least one item is selected, so this is
                    // not null; if several are marked, the first one wins.
                    var selectedItem = LeaveTypeList.FirstOrDefault((p) => p.IsSelected);

                    AddLeaveRecordModel addLeaveRecordModel = new AddLeaveRecordModel()
                    {
                        AdderId = ConfigBase.UserId,
                        EndDate = EndDate,
                        IsPublic = int.Parse(selectedItem.Tag),
                        LeaveDuration = leaveDuration,
                        LeaveType = selectedItem.DicName,
                        Note = this.Note,
                        StartDate = StartDate,
                        TeacherIds = SelectedTeachers.Select((p) => { return p.Id; }).ToList(),
                    };

                    AddLeaveRecordHandler addLeaveRecordHandler = new AddLeaveRecordHandler();
                    // PostWithJWT returns the response directly, so the command waits for it
                    // before going on.
                    HttpResponseModel httpResponseModel = addLeaveRecordHandler.PostWithJWT(addLeaveRecordModel);

                    // A null response or a status other than 1 leaves the dialog open with no
                    // message.
                    if (httpResponseModel != null && httpResponseModel.ResponseStatus == 1)
                    {

                        // Data is read as a boolean: true closes the dialog with a true result,
                        // and false shows the failure message.
                        if (Convert.ToBoolean(httpResponseModel.Data))
                        {
                            addLeaveRecordWindow.DialogResult = true;
                        }
                        else
                        {
                            IxroVoMessageBox.Show(addLeaveRecordWindow, "新增请假记录失败");
                        }
                    }
                });
            }
        }
        #endregion

        #region 方法
        private void Init()
        {
            // ContinueWith with default options runs LoadTeacherList after the leave-type task
            // finishes, whether that load succeeded or failed, so the two requests never overlap.
            Task.Factory.StartNew(LoadLeaveTypeList)
                .ContinueWith((t) => {

                    LoadTeacherList();
                });
        }

        /// <summary>
        /// 加载请假类型
        /// </summary>
        private void LoadLeaveTypeList()
        {
            // The request uses the school Id from ConfigBase.
            GetLeaveTypeForFilterHander getLeaveTypeForFilterHander = new GetLeaveTypeForFilterHander(ConfigBase.SchoolId, false);

            HttpResponseModel httpResponseModel = getLeaveTypeForFilterHander.GetWithJWT();

            if (httpResponseModel != null
                     && httpResponseModel.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<DicModel>>(httpResponseModel.Data.ToString());

                // LeaveTypeList is bound to the view, so it is assigned on the dispatcher.
                addLeaveRecordWindow.Dispatcher.Invoke(new Action(() =>
                {
                    LeaveTypeList = result;
                }));
            }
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

                // Bound collections are changed only on the window's dispatcher; Invoke holds this
                // task until the update finishes.
                addLeaveRecordWindow.Dispatcher.Invoke(new Action(() => {

                    allTeacherList = result;
                    TeacherList.Clear();
                    if (result != null && result.Count > 0)
                    {
                        foreach (var item in result)
                        {
                            TeacherList.Add(item);

                            // A teacher whose Id equals the window's TeacherId is preselected and
                            // added to SelectedTeachers; an empty TeacherId preselects no one.
                            if (!string.IsNullOrEmpty(addLeaveRecordWindow.TeacherId) && item.Id == addLeaveRecordWindow.TeacherId)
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
                    // contains the key with its case unchanged.
                    var result = string.IsNullOrWhiteSpace(inputKey) ? allTeacherList : allTeacherList.Where((p) => {

                        return SpellHelper.GetAbbreviation(p.DicName).StartsWith(inputKey.ToLower())
                            || p.DicName.Contains(inputKey);

                    }).ToList();

                    // The refill runs on the dispatcher because TeacherList is bound to the view.
                    addLeaveRecordWindow.Dispatcher.Invoke(new Action(() => {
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
