/*
 * Backs a dialog window for creating or editing an attendance group: a name, a holiday flag, a
 * loop rule, an ordered list of work-time shifts and a set of group leaders. When the window
 * loads, it fetches the shift and teacher lists on a background task and, if the window carries a
 * group id, then loads that group and marks its shifts and leaders as selected. Typing in either
 * search box filters the matching list on a background task and writes the results back through
 * the window's Dispatcher. The selected shifts can be reordered by drag and drop, and OK copies
 * everything onto the window before closing it with a true result.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    /// <summary>
    /// Implements IDropTarget so the view's drag-drop handler can call DragOver and Drop to reorder
    /// SelectedWorkTimes.
    /// </summary>
    public class EditAttendGroupViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Set only by EditAttendGroupWindowLoadedCommand; until then it is null, and the key
        /// setters check it so they don't filter or open popups before the window exists.
        /// </summary>
        private EditAttendGroupWindow editAttendGroupWindow;
        /// <summary>
        /// Full, unfiltered lists from the server, assigned on the UI thread by the load methods;
        /// the filter methods always search these, never the shown collections.
        /// </summary>
        private List<DicModel> allWorkTimeList, allTeacherList;
        /// <summary>
        /// Shared by both filter methods, so starting a teacher search also cancels a pending shift
        /// search and the reverse.
        /// </summary>
        private CancellationTokenSource cancellationToken;//搜索的线程取消标志,每次搜索前先Cancel()上一次的操作,再新建

        #region 属性
        /// <summary>
        /// Lazily created collection bound to the shift popup; its contents are replaced by
        /// LoadWorkTimeList and FilterWorkTimeList.
        /// </summary>
        private ObservableCollection<DicModel> workTimeList;
        /// <summary>
        /// 班次列表
        /// </summary>
        public ObservableCollection<DicModel> WorkTimeList
        {
            get {
                if (workTimeList == null)
                {
                    workTimeList = new ObservableCollection<DicModel>();
                }
                return workTimeList;
            }
        }


        private ObservableCollection<DicModel> teacherList;
        /// <summary>
        /// 教师列表
        /// </summary>
        public ObservableCollection<DicModel> TeacherList
        {
            get
            {
                if (teacherList == null)
                {
                    teacherList = new ObservableCollection<DicModel>();
                }
                return teacherList;
            }
        }

        /// <summary>
        /// 循环班次搜索关键字
        /// </summary>
        private string loopWorkTimeKey;
        public string LoopWorkTimeKey
        {
            get => loopWorkTimeKey;
            set
            {
                loopWorkTimeKey = value;
                RaisePropertyChanged("LoopWorkTimeKey");
                if (editAttendGroupWindow != null)
                {
                    // Opens the popup on every change, including the reset to empty done after a
                    // shift is picked.
                    editAttendGroupWindow.popLoopRule.IsOpen = true;
                    FilterWorkTimeList(loopWorkTimeKey);
                }
            }
        }

        /// <summary>
        /// 组长搜索关键字
        /// </summary>
        private string groupLeaderKey;
        public string GroupLeaderKey
        {
            get => groupLeaderKey;
            set
            {
                groupLeaderKey = value;
                RaisePropertyChanged("GroupLeaderKey");
                if (editAttendGroupWindow != null)
                {
                    editAttendGroupWindow.popGroupLeader.IsOpen = true;
                    FilterTeacherList(groupLeaderKey);
                }
            }
        }

        /// <summary>
        /// 考勤组名称
        /// </summary>
        private string attendGroupName;
        public string AttendGroupName
        {
            get => attendGroupName;
            set
            {
                attendGroupName = value;
                RaisePropertyChanged("AttendGroupName");
            }
        }

        /// <summary>
        /// 节假日不排班
        /// </summary>
        private bool notArrangeInHoliday = true;
        public bool NotArrangeInHoliday
        {
            get => notArrangeInHoliday;
            set
            {
                notArrangeInHoliday = value;
                RaisePropertyChanged("NotArrangeInHoliday");
            }
        }


        /// <summary>
        /// Order is kept: Drop reorders it and OKCommand copies it to the window in this order.
        /// </summary>
        private ObservableCollection<DicModel> selectedWorkTimes;
        public ObservableCollection<DicModel> SelectedWorkTimes
        {
            get
            {
                if (selectedWorkTimes == null)
                {
                    selectedWorkTimes = new ObservableCollection<DicModel>();
                }
                return selectedWorkTimes;
            }
        }

        private ObservableCollection<DicModel> selectedGroupLeaders;
        public ObservableCollection<DicModel> SelectedGroupLeaders
        {
            get
            {
                if (selectedGroupLeaders == null)
                {
                    selectedGroupLeaders = new ObservableCollection<DicModel>();
                }
                return selectedGroupLeaders;
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Expects the window itself as the command parameter; each read of the property builds a
        /// new RelayCommand.
        /// </summary>
        public ICommand EditAttendGroupWindowLoadedCommand => new RelayCommand<object>(x => {
            editAttendGroupWindow = (EditAttendGroupWindow)x;

            // Must exist before InitData and before any filter runs, because the filters call
            // Cancel on it first.
            cancellationToken = new CancellationTokenSource();
            InitData();
        });
        public ICommand CloseCommand => new RelayCommand(() =>
        {
            // Setting DialogResult on a window shown with ShowDialog closes it; false tells the
            // caller nothing was saved.
            editAttendGroupWindow.DialogResult = false;
        });

        /// <summary>
        /// 选择循环班次
        /// </summary>
        public ICommand SelectWorkTimeCommand => new RelayCommand<object>(x =>
        {
            // Acts on the model's current IsSelected value: true adds it to the chosen list, false
            // removes it.
            var model = (DicModel)x;
            if (model.IsSelected)
            {
                SelectedWorkTimes.Add(model);
                // Going through the property runs its setter, which refilters with an empty key
                // and so shows the full list again.
                LoopWorkTimeKey = string.Empty;
            }
            else
            {
                SelectedWorkTimes.Remove(model);
            }
        });

        /// <summary>
        /// 删除班次
        /// </summary>
        public ICommand DeleteWorkTimeCommand => new RelayCommand<object>(x => {
            var model = (DicModel)x;
            // Clears the flag so the entry in the popup list shows as unselected and can be picked
            // again.
            model.IsSelected = false;
            SelectedWorkTimes.Remove(model);
        });

        /// <summary>
        /// 选择组长
        /// </summary>
        public ICommand SelectGroupLeaderCommand => new RelayCommand<object>(x => {
            var model = (DicModel)x;
            if (model.IsSelected)
            {
                SelectedGroupLeaders.Add(model);
                // Resets the search through the setter, which restores the full teacher list.
                GroupLeaderKey = string.Empty;
            }
            else
            {
                SelectedGroupLeaders.Remove(model);
            }
        });

        /// <summary>
        /// 删除组长
        /// </summary>
        public ICommand DeleteGroupLeaderCommand => new RelayCommand<object>(x => {
            var model = (DicModel)x;
            model.IsSelected = false;
            SelectedGroupLeaders.Remove(model);
        });
        public ICommand OKCommand => new RelayCommand(() =>
        {
            // Checks run in order and stop at the first failure: name first, then at least one
            // shift; group leaders may be empty.
            if (string.IsNullOrWhiteSpace(AttendGroupName))
            {
                IxroVoMessageBox.Show(editAttendGroupWindow, "请输入考勤组名称");
                return;
            }
            if (SelectedWorkTimes.Count == 0)
            {
                IxroVoMessageBox.Show(editAttendGroupWindow, "请选择循环班次");
                return;
            }
            editAttendGroupWindow.AttendGroupName = AttendGroupName;
            editAttendGroupWindow.SelectedWorkTimes = SelectedWorkTimes.ToList();
            // IsChecked is a nullable bool; Value is read directly, and anything but by-day is
            // saved as by-week.
            editAttendGroupWindow.LoopRule = editAttendGroupWindow.rbtnByDay.IsChecked.Value ? E_LoopRule.按天循环 : E_LoopRule.按周循环;
            // The window stores the opposite flag, so the default NotArrangeInHoliday of true
            // becomes IsWorkInHoliday false.
            editAttendGroupWindow.IsWorkInHoliday = !this.NotArrangeInHoliday;
            editAttendGroupWindow.SelectedGroupLeaders = SelectedGroupLeaders.ToList();
            // A true DialogResult closes the dialog; the caller reads the values set just above.
            editAttendGroupWindow.DialogResult = true;
        });
        #endregion

        #region 私有方法
        private void InitData()
        {
            // Both lists load one after the other on a worker thread; each load's
            // Dispatcher.Invoke is synchronous, so both full lists are assigned before the
            // continuation starts.
            Task.Factory.StartNew(() => {
                LoadWorkTimeList();
                LoadTeacherList();
            }).ContinueWith(t => {
                // ContinueWith runs however the first task ended; an empty AttendGroupId means a
                // new group, so nothing more is loaded.
                if (!string.IsNullOrEmpty(editAttendGroupWindow.AttendGroupId))
                {
                    LoadAttendGroupDetail();//修改考勤组
                }
            });
        }

        /// <summary>
        /// 加载班次列表
        /// </summary>
        private void LoadWorkTimeList()
        {
            // Only a response with ResponseStatus 1 is used; on null or any other status the list
            // stays as it was.
            var httpResponse = new GetWorkTimeListForFilterHandler(ConfigBase.SchoolId, false).GetWithJWT();
            if (httpResponse != null && httpResponse.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(httpResponse.Data.ToString());
                // ObservableCollection bound to the view is changed on the UI thread; the full
                // list is kept as well for later filtering.
                editAttendGroupWindow.Dispatcher.Invoke(new Action(() => {
                    allWorkTimeList = list;
                    WorkTimeList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            WorkTimeList.Add(item);
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// 过滤班次
        /// </summary>
        private void FilterWorkTimeList(string inputKey)
        {
            if (allWorkTimeList != null && allWorkTimeList.Count > 0)
            {
                // Cancel marks the old source, and a new one is created for this search.
                cancellationToken.Cancel();//在开始新的搜索单词前,取消上一次的操作
                cancellationToken = new CancellationTokenSource();
                // The token passed here only keeps the task from starting if it is already
                // cancelled; after that, cancellation is checked inside the add loop.
                Task.Factory.StartNew(() => {
                    // A blank key shows all shifts; otherwise an item matches if its abbreviation
                    // starts with the lower-cased key or its name contains the key as typed, e.g.
                    // key "Ab" needs an abbreviation starting with "ab" or a name containing "Ab".
                    var subjectEntityList = string.IsNullOrWhiteSpace(inputKey) ? allWorkTimeList : allWorkTimeList.Where(p => SpellHelper.GetAbbreviation(p.DicName).StartsWith(inputKey.ToLower()) || p.DicName.Contains(inputKey)).ToList();
                    editAttendGroupWindow.Dispatcher.Invoke(new Action(() => {
                        WorkTimeList.Clear();
                        if (subjectEntityList != null && subjectEntityList.Count > 0)
                        {
                            foreach (var item in subjectEntityList)
                            {
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    WorkTimeList.Add(item);
                                }
                            }
                        }
                    }));
                }, cancellationToken.Token);
            }
        }

        /// <summary>
        /// 加载教师列表
        /// </summary>
        private void LoadTeacherList()
        {
            // Same flow as LoadWorkTimeList, but for teachers, filling TeacherList and
            // allTeacherList.
            var httpResponse = new GetTeacherListForFilterHandler(ConfigBase.SchoolId).GetWithJWT();
            if (httpResponse != null && httpResponse.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(httpResponse.Data.ToString());
                editAttendGroupWindow.Dispatcher.Invoke(new Action(() => {
                    allTeacherList = list;
                    TeacherList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            TeacherList.Add(item);
                        }
                    }
                }));
            }
        }
        
        /// <summary>
        /// 过滤教师
        /// </summary>
        private void FilterTeacherList(string inputKey)
        {
            if (allTeacherList != null && allTeacherList.Count > 0)
            {
                // Uses the same source as the shift filter, so this cancel also affects a running
                // shift search.
                cancellationToken.Cancel();//在开始新的搜索单词前,取消上一次的操作
                cancellationToken = new CancellationTokenSource();
                Task.Factory.StartNew(() => {
                    // Same matching rule as the shift filter, applied to teacher names.
                    var subjectEntityList = string.IsNullOrWhiteSpace(inputKey) ? allTeacherList : allTeacherList.Where(p => SpellHelper.GetAbbreviation(p.DicName).StartsWith(inputKey.ToLower()) || p.DicName.Contains(inputKey)).ToList();
                    editAttendGroupWindow.Dispatcher.Invoke(new Action(() => {
                        TeacherList.Clear();
                        if (subjectEntityList != null && subjectEntityList.Count > 0)
                        {
                            foreach (var item in subjectEntityList)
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

        /// <summary>
        /// 加载考勤组详情,用于修改
        /// </summary>
        private void LoadAttendGroupDetail()
        {
            // Runs only from the InitData continuation, after both lists have loaded, so the
            // selection flags below can be set on their entries.
            var httpResponse = new GetAttendGroupForUpdateHandler(editAttendGroupWindow.AttendGroupId).GetWithJWT();
            if (httpResponse != null && httpResponse.ResponseStatus == 1)
            {
                var model = JsonHelper.ToObject<AddAttendGroupModel>(httpResponse.Data.ToString());
                editAttendGroupWindow.Dispatcher.Invoke(new Action(() => {
                    if (model != null)
                    {
                        AttendGroupName = model.AttendGroupName;
                        // Sets the radio buttons directly; OKCommand later reads rbtnByDay to
                        // decide the rule.
                        if (model.LoopRule == E_LoopRule.按天循环)
                        {
                            editAttendGroupWindow.rbtnByDay.IsChecked = true;
                        }
                        else
                        {
                            editAttendGroupWindow.rbtnByWeek.IsChecked = true;
                        }
                        // The server flag is inverted to fit the "no scheduling on holidays"
                        // checkbox.
                        NotArrangeInHoliday = !model.IsWorkInHoliday;
                        // Cleared before adding, so loading again doesn't duplicate entries.
                        SelectedWorkTimes.Clear();
                        if (model.WorkTimeLoop != null && model.WorkTimeLoop.Count > 0)
                        {
                            foreach (var item in model.WorkTimeLoop)
                            {
                                SelectedWorkTimes.Add(item);
                                if (allWorkTimeList != null && allWorkTimeList.Count > 0)
                                {
                                    // The group's shifts come from a separate deserialization, so
                                    // they are matched to the full list by Id, not by reference;
                                    // an Id with no match is still added but flags nothing.
                                    var workTime = allWorkTimeList.FirstOrDefault(p => p.Id == item.Id);//将allWorkTimeList中选择的流动班次置为选择状态
                                    if(workTime != null)
                                    {
                                        workTime.IsSelected = true;
                                    }
                                }
                            }
                        }
                        SelectedGroupLeaders.Clear();
                        if (model.GroupLeader != null && model.GroupLeader.Count > 0)
                        {
                            foreach (var item in model.GroupLeader)
                            {
                                SelectedGroupLeaders.Add(item);
                                if (allTeacherList != null && allTeacherList.Count > 0)
                                {
                                    // Matched by Id for the same reason as the shifts above.
                                    var teacher = allTeacherList.FirstOrDefault(p => p.Id == item.Id);//将allTeacherList中选择的组长置为选择状态
                                    if (teacher != null)
                                    {
                                        teacher.IsSelected = true;
                                    }
                                }
                            }
                        }
                    }
                }));
            }
        }
        #endregion

        #region 排序
        /// <summary>
        /// Shows a highlight and a Copy effect only when both the dragged data and the item under
        /// the pointer are DicModel.
        /// </summary>
        public void DragOver(GongSolutions.Wpf.DragDrop.DropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as DicModel;
            var targetItem = dropInfo.TargetItem as DicModel;

            if (sourceItem != null && targetItem != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Moves the dragged shift to the target's position in SelectedWorkTimes; e.g. with [A, B,
        /// C], dropping A onto C gives Move(0, 2) and the order [B, C, A].
        /// </summary>
        public void Drop(GongSolutions.Wpf.DragDrop.DropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as DicModel;
            var targetItem = dropInfo.TargetItem as DicModel;

            int targetIndex = this.SelectedWorkTimes.IndexOf(targetItem);
            int sourceIndex = this.SelectedWorkTimes.IndexOf(sourceItem);
            SelectedWorkTimes.Move(sourceIndex, targetIndex);
        }
        #endregion
    }

}
