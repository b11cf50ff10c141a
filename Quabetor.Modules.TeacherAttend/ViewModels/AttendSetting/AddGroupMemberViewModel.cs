/*
 * Drives a dialog in which the user picks teachers to add to a group. When the window loads, the
 * view model keeps a reference to it and hooks the department and class drop-downs. It then starts
 * a background chain that fills the department list, then the class list, then the teacher list
 * filtered by the first entry of each. Collection changes are marshalled back through the window's
 * dispatcher. Opening a drop-down records the current choice, and closing it reloads the teachers
 * only if the choice changed. The check-box commands keep AllSelected and SelectedCount in step,
 * and OK hands the ticked teachers back on the window.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    /// <summary>
    /// 添加成员分组弹窗视图模型类
    /// </summary>
    public class AddGroupMemberViewModel : ViewModelBase
    {
        /// <summary>
        /// 添加成员分组弹窗
        /// </summary>
        AddGroupMemberWindow addGroupMemberWindow;
        /// <summary>
        /// 进度条控件
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 教师列表
        /// </summary>
        private ObservableCollection<TeacherModel> teacherList;
        /// <summary>
        /// Created on first read and never replaced, so a bound view keeps one instance; the
        /// loaders refill it with Clear and Add.
        /// </summary>
        public ObservableCollection<TeacherModel> TeacherList
        {
            get
            {
                if (teacherList == null)
                {
                    teacherList = new ObservableCollection<TeacherModel>();
                }

                return teacherList;
            }
        }
        /// <summary>
        /// 选择教师
        /// </summary>
        private TeacherModel selectedTeacher;
        /// <summary>
        /// SearchCommand moves this to the first match so the grid can scroll to it.
        /// </summary>
        public TeacherModel SelectedTeacher
        {
            get
            {
                return selectedTeacher;
            }
            set
            {
                selectedTeacher = value;
                this.RaisePropertyChanged("SelectedTeacher");
            }
        }

        /// <summary>
        /// 部门列表
        /// </summary>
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
        /// 选择部门
        /// </summary>
        private DicModel selectedDepartment;
        /// <summary>
        /// Set to the first loaded department; LoadTeacherList sends its Id as a filter, or an
        /// empty string when it is null.
        /// </summary>
        public DicModel SelectedDepartment
        {
            get
            {
                return selectedDepartment;
            }
            set
            {
                selectedDepartment = value;
                this.RaisePropertyChanged("SelectedDepartment");
            }
        }

        /// <summary>
        /// 班级列表
        /// </summary>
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
        /// <summary>
        /// 选择班级
        /// </summary>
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
                this.RaisePropertyChanged("SelectedClass");
            }
        }

        /// <summary>
        /// 是否全部选中
        /// </summary>
        private bool allSelected;
        /// <summary>
        /// SelectCommand writes this from the state of every row, and AllSelectedCommand reads it
        /// to tick or untick all rows.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return allSelected;
            }
            set
            {
                allSelected = value;
                this.RaisePropertyChanged("AllSelected");
            }
        }
        /// <summary>
        /// 已选中数量
        /// </summary>
        private int selectedCount;
        public int SelectedCount
        {
            get
            {
                return selectedCount;
            }
            set
            {
                selectedCount = value;
                this.RaisePropertyChanged("SelectedCount");
            }
        }
        /// <summary>
        /// 查询关键词
        /// </summary>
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
                this.RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// 添加成员分组弹窗加载事件命令
        /// </summary>
        public System.Windows.Input.ICommand AddGroupMemberWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    // The command parameter must be the dialog window itself; every later step
                    // reaches controls and the dispatcher through this field.
                    addGroupMemberWindow = (AddGroupMemberWindow)x;
                    //进度条控件
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)addGroupMemberWindow.FindName("ixrovoProgressBar");
                    //监听下拉框展开和关闭事件
                    addGroupMemberWindow.cBoxDepartment.DropDownClosed += new EventHandler(cBoxDepartment_DropDownClosed);
                    addGroupMemberWindow.cBoxDepartment.DropDownOpened += new EventHandler(cBoxDepartment_DropDownOpened);
                    addGroupMemberWindow.cBoxClass.DropDownOpened += new EventHandler(cBoxClass_DropDownOpened);
                    addGroupMemberWindow.cBoxClass.DropDownClosed += new EventHandler(cBoxClass_DropDownClosed);
                    // Called after the handlers are attached and the window is stored, because the
                    // loaders dispatch through addGroupMemberWindow.
                    Init();
                });
            }
        }

        /// <summary>
        /// 关闭命令
        /// </summary>
        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Setting DialogResult on a window shown with ShowDialog closes it; false
                    // reports a cancel.
                    addGroupMemberWindow.DialogResult = false;
                });
            }
        }
        /// <summary>
        /// 全选命令
        /// </summary>
        public System.Windows.Input.ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Pushes the current AllSelected value onto every row, then recounts, so five
                    // rows with AllSelected true give a count of 5.
                    foreach (var t in TeacherList)
                        t.IsSelected = AllSelected;

                    SelectedCount = TeacherList.Count(p => p.IsSelected);
                });
            }
        }
        /// <summary>
        /// 选择命令
        /// </summary>
        public System.Windows.Input.ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    // Recomputed from all rows after one box changes. With no teachers, All
                    // returns true, so AllSelected becomes true while the count is 0.
                    AllSelected = TeacherList.All(p => p.IsSelected);
                    SelectedCount = TeacherList.Count(p => p.IsSelected);
                });
            }
        }
        /// <summary>
        /// 查询命令
        /// </summary>
        public System.Windows.Input.ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only moves the selection; the list itself is not filtered. A row matches
                    // when its name or phone contains the key, using the ordinal, case-sensitive
                    // Contains. A null key becomes empty, which matches every teacher whose name
                    // or phone is non-empty. Teachers with neither a name nor a phone never match.
                    var list = TeacherList.Where(p => (!string.IsNullOrEmpty(p.TeacherName) && p.TeacherName.Contains(searchKey ?? string.Empty))
                        || (!string.IsNullOrEmpty(p.TelPhoneNumber) && p.TelPhoneNumber.Contains(searchKey ?? string.Empty))).ToList();
                    if (list != null && list.Count > 0)
                    {
                        // The first match in list order wins, so repeated searches for the same
                        // key land on the same row.
                        SelectedTeacher = list.FirstOrDefault();
                        addGroupMemberWindow.dgTeachers.ScrollIntoView(SelectedTeacher);
                    }
                    else
                        IxroVoMessageBox.Show(addGroupMemberWindow, "未找到相关教师");
                });
            }
        }
        /// <summary>
        /// 确定命令
        /// </summary>
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The ticked teachers are stored on the window before the check, so the caller
                    // reads them there once DialogResult is true.
                    addGroupMemberWindow.SelectedTeachers = TeacherList.Where(p => p.IsSelected).ToList();
                    if (addGroupMemberWindow.SelectedTeachers != null && addGroupMemberWindow.SelectedTeachers.Count > 0)
                        addGroupMemberWindow.DialogResult = true;
                    else
                        IxroVoMessageBox.Show(addGroupMemberWindow, "请选择教师");
                });
            }
        }
        /// <summary>
        /// 部门展开前的值，最终用于下拉框关闭事件的判定
        /// </summary>
        DicModel department;
        /// <summary>
        /// Snapshot of the department taken as the drop-down opens; the close handler compares
        /// against it so that opening and closing without a change does not trigger a reload.
        /// </summary>
        private void cBoxDepartment_DropDownOpened(object sender, EventArgs e)
        {
            department = selectedDepartment;
        }
        /// <summary>
        /// 部门下拉框关闭事件
        /// </summary>
        private void cBoxDepartment_DropDownClosed(object sender, EventArgs e)
        {
            // Uses object.Equals, so two nulls count as unchanged. Opening on department A and
            // choosing B reloads; reopening and leaving B does not.
            if (!Equals(selectedDepartment, department))
            {
                LoadTeacherListAsync();
            }
        }
        /// <summary>
        /// 下拉框关闭事件
        /// </summary>
        private void cBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            if (!Equals(selectedClass, oldClass))
            {
                LoadTeacherListAsync();
            }
        }
        /// <summary>
        /// Class counterpart of the department snapshot, taken in cBoxClass_DropDownOpened and read
        /// on close.
        /// </summary>
        DicModel oldClass;
        private void cBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The steps run one after another because LoadTeacherList reads SelectedDepartment and
            // SelectedClass, which the first two steps set inside a synchronous Dispatcher.Invoke.
            // ContinueWith without options runs after the previous step ends in any state, so a
            // failed department load still lets the class and teacher loads run.
            Task.Factory.StartNew(() => LoadDepartmentList(), ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadClassList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadTeacherList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                // This last continuation takes no token, so the progress bar is hidden even when
                // the earlier steps were cancelled.
                addGroupMemberWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }
        /// <summary>
        /// 加载部门列表
        /// </summary>
        private void LoadDepartmentList()
        {
            //加载部门列表
            var responseModel = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true).GetWithJWT();
            // Only a non-null response with status 1 is used; anything else leaves the department
            // list and the selection unchanged.
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                addGroupMemberWindow.Dispatcher.Invoke(new Action(() =>
                {
                    DepartmentList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            DepartmentList.Add(l);
                        }
                        // Choosing the first entry sets the default filter for the initial teacher
                        // load. An empty result clears the list but keeps the previous
                        // SelectedDepartment.
                        SelectedDepartment = DepartmentList[0];
                    }
                }));
            }
        }
        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            //加载班级列表
            var responseModel = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true).GetWithJWT();
            // Same rule as the department load: any other status leaves the class list untouched.
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                addGroupMemberWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ClassList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            ClassList.Add(l);
                        }
                        // The first class becomes the default filter; an empty result leaves
                        // SelectedClass as it was.
                        SelectedClass = ClassList[0];
                    }
                }));
            }
        }
        /// <summary>
        /// 异步加载教师列表
        /// </summary>
        private void LoadTeacherListAsync()
        {
            // Called from drop-down handlers on the UI thread, so the bar can be shown directly
            // before the work moves to a background task.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // The hiding continuation has no token, so the bar is hidden whether the load
            // finished, failed or was cancelled.
            Task.Factory.StartNew(() => LoadTeacherList(), ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                addGroupMemberWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }
        /// <summary>
        /// 加载数据列表
        /// </summary>
        private void LoadTeacherList()
        {
            //加载教师列表
            var responseModel = new GetFilterTeacherListHandler(ConfigBase.SchoolId, SelectedDepartment == null ? "" : SelectedDepartment.Id,
                SelectedClass == null ? "" : SelectedClass.Id, string.Empty).GetWithJWT();
            // The request filters by school, selected department Id and selected class Id, each
            // sent as an empty string when nothing is selected. For department Id "3" and no
            // class, it sends "3" and "". Any status other than 1 leaves the current rows in
            // place.
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<TeacherModel>>(responseModel.Data.ToString());
                addGroupMemberWindow.Dispatcher.Invoke(new Action(() =>
                {
                    // Rows are replaced wholesale, so the earlier row objects and their ticks are
                    // discarded along with them.
                    TeacherList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            TeacherList.Add(l);
                        }
                    }
                }));
            }
        }
    }
}
