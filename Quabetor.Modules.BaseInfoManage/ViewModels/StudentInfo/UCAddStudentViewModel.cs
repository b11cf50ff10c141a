/*
 * Backs the form for adding one student. When the view's loaded command fires, it stores the view,
 * finds its progress bar, shows the school name and starts LoadData. LoadData fetches the year
 * list on a worker thread, then the class list for the chosen year, then marks the form loaded and
 * hides the progress bar. The relation commands keep the contact list unique by name and try to
 * keep one entry flagged as main. Saving sends the student and its contacts under one generated
 * id, then closes the view or shows the server's message.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentInfo;
using Quabetor.Modules.BaseInfoManage.Views.StudentInfo;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.StudentInfo
{
    /// <summary>
    /// 新增学生商业逻辑类
    /// </summary>
    public class UCAddStudentViewModel : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// 新增学生视图
        /// </summary>
        UCAddStudent ucAddStudent;
        /// <summary>
        /// 等待控件
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// 是否加载完成
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// 学生ID
        /// </summary>
        string studentId = Guid.NewGuid().ToString();
        #endregion

        #region 属性
        /// <summary>
        /// 学校名称
        /// </summary>
        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                schoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }
        string schoolName;
        /// <summary>
        /// 学生姓名
        /// </summary>
        public string StudentName
        {
            get { return studentName; }
            set
            {
                studentName = value;
                RaisePropertyChanged("StudentName");
            }
        }
        string studentName;
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime Birthday
        {
            get { return birthday; }
            set
            {
                birthday = value;
                RaisePropertyChanged("Birthday");
            }
        }
        /// <summary>
        /// Defaults the birthday to three years before the moment the view model is created.
        /// </summary>
        DateTime birthday = DateTime.Now.AddYears(-3);
        /// <summary>
        /// 入园时间
        /// </summary>
        public DateTime JoinDate
        {
            get { return joinDate; }
            set
            {
                joinDate = value;
                RaisePropertyChanged("JoinDate");
            }
        }
        DateTime joinDate = DateTime.Now;
        /// <summary>
        /// 学年列表
        /// </summary>
        public ObservableCollection<DicModel> YearList
        {
            get
            {
                // The collection is created on first access and the same instance is returned
                // afterwards, so bound controls keep watching one list.
                if (yearList == null)
                {
                    yearList = new ObservableCollection<DicModel>();
                }
                return yearList;
            }
        }
        ObservableCollection<DicModel> yearList;
        /// <summary>
        /// 选中的学年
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
        DicModel selectedYear;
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
        ObservableCollection<DicModel> classList;
        /// <summary>
        /// 当前选中班级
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
        DicModel selectedClass;
        /// <summary>
        /// 关系人集合
        /// </summary>
        public ObservableCollection<AddRelationModel> RelationList
        {
            get
            {
                if (relationList == null)
                {
                    relationList = new ObservableCollection<AddRelationModel>();
                }
                return relationList;
            }
        }
        ObservableCollection<AddRelationModel> relationList;
        #endregion

        #region 命令
        /// <summary>
        /// UC加载完成命令
        /// </summary>
        public ICommand UCAddStudentLoadedCommand
        {
            get
            {
                // Each read of the property builds a new command. The parameter must be the
                // UCAddStudent view, or the cast throws; the progress bar is located by its
                // element name.
                return new RelayCommand<object>(x =>
                {
                    ucAddStudent = (UCAddStudent)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucAddStudent.FindName("ixrovoProgressBar");
                    SchoolName = ConfigBase.SchoolName;
                    // LoadData returns at once, and isLoaded stays false until its last step runs,
                    // which keeps Save disabled meanwhile.
                    LoadData();
                });
            }
        }
        /// <summary>
        /// 新增关系人命令
        /// </summary>
        public ICommand AddRelationCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AddRelationWindow addRelationWindow = new AddRelationWindow();
                    addRelationWindow.Owner = Window.GetWindow(ucAddStudent);
                    // The dialog result is a nullable bool read through Value, so only a confirmed
                    // dialog adds a contact.
                    if (addRelationWindow.ShowDialog().Value)
                    {
                        // Relation names act as keys. A name that is already listed shows a
                        // message and discards the new entry.
                        if (RelationList.Any(p => p.RelationName == addRelationWindow.RelationName))
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucAddStudent), "该称呼已存在，请更换其他称呼");
                            return;
                        }
                        // Each contact carries the student's generated id, the same id the saved
                        // student gets.
                        var model = new AddRelationModel
                        {
                            Phone = addRelationWindow.PhoneNumber,
                            RelationName = addRelationWindow.RelationName,
                            StudentId = studentId,
                        };
                        // The first contact added becomes main (1); later ones start as 0, so
                        // adding never creates a second main.
                        if (RelationList.Count == 0)
                        {
                            model.IsMain = 1;
                        }
                        else
                        {
                            model.IsMain = 0;
                        }
                        RelationList.Add(model);
                    }
                });
            }
        }
        /// <summary>
        /// 删除关系人命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (AddRelationModel)x;
                    // Deleting the main contact while others remain promotes the first other entry
                    // before removal. For example, with A (main), B and C, deleting A makes B
                    // main. Deleting the only contact leaves an empty list.
                    if (model.IsMain == 1 && RelationList.Count > 1)
                    {
                        RelationList.First(p => p != model).IsMain = 1;
                    }
                    RelationList.Remove(model);
                });
            }
        }
        /// <summary>
        /// 设置为主要联系人命令
        /// </summary>
        public ICommand SetMainRelationCommand
        {
            get
            {
                // Flags the chosen contact as main, then demotes whichever other entry was main.
                // The p != x test keeps the new main from being demoted. The can-execute check
                // disables this for an entry that is already main.
                return new RelayCommand<object>(x =>
                {
                    ((AddRelationModel)x).IsMain = 1;
                    var oldMain = RelationList.FirstOrDefault(p => p.IsMain == 1 && p != x);
                    if (oldMain != null)
                    {
                        oldMain.IsMain = 0;
                    }
                },
                x => { if (((AddRelationModel)x).IsMain == 1) return false; return true; });
            }
        }
        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // The WPF variant of RelayCommand ties its can-execute to CommandManager
                // requeries, so the Save button re-evaluates when isLoaded or StudentName changes
                // without an explicit raise.
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                {
                    // ClassId falls back to an empty string when no class is selected. Sex is "男"
                    // when the man radio button is checked and "女" otherwise. The contact list is
                    // copied into a plain list.
                    var model = new AddStudentModel
                    {
                        Birthday = Birthday,
                        ClassId = selectedClass != null ? selectedClass.Id : string.Empty,
                        Id = studentId,
                        JoinDate = JoinDate,
                        RelationList = RelationList.ToList(),
                        SchoolId = ConfigBase.SchoolId,
                        Sex = ucAddStudent.rbtnMan.IsChecked.Value ? "男" : "女",
                        StudentName = StudentName,
                    };
                    var handler = new AddStudentHandler();
                    // The post runs synchronously on the UI thread, so the form waits until the
                    // server answers.
                    var result = handler.PostWithJWT(model);
                    // A status of 1 means the request itself succeeded. Its Data is then parsed to
                    // read the business outcome: success closes the view, failure shows the
                    // server's Msg. A null result or any other status shows a generic failure.
                    if (result != null && result.ResponseStatus == 1)
                    {
                        var entity = JsonHelper.ToObject<AddStudentResultModel>(result.Data.ToString());
                        if (entity.IsSuccess)
                        {
                            ucAddStudent.OnClosed();
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucAddStudent), entity.Msg);
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucAddStudent), "保存失败");
                    }
                },
                () =>
                {
                    // Save stays disabled until loading has finished and the student name has a
                    // non-blank character.
                    if (!isLoaded)
                    {
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(StudentName))
                    {
                        return false;
                    }
                    return true;
                });
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 加载数据
        /// </summary>
        void LoadData()
        {
            // Years load first because LoadClassList reads selectedYear. Dispatcher.Invoke is
            // synchronous, so the year is selected before LoadYearList returns. ContinueWith runs
            // whatever the previous task's outcome was, so the progress bar is hidden even if a
            // request fails.
            Task.Factory.StartNew(LoadYearList)
                .ContinueWith(t =>
                {
                    LoadClassList();
                })
                .ContinueWith(t =>
                {
                    // The continuations run on pool threads, so state the UI binds to is changed
                    // only through the view's dispatcher.
                    ucAddStudent.Dispatcher.Invoke(new Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
        }
        /// <summary>
        /// 加载学年列表
        /// </summary>
        void LoadYearList()
        {
            // The request runs on the worker thread; only parsing and collection updates are
            // marshalled to the UI thread.
            var handler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            var yearResult = handler.GetWithJWT();
            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                ucAddStudent.Dispatcher.Invoke(new Action(() =>
                {
                    var yearlist = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());
                    foreach (var item in yearlist)
                    {
                        // Items are appended without clearing YearList first.
                        YearList.Add(item);
                    }
                    if (yearlist != null && yearlist.Count > 0)
                    {
                        // Selects the year whose Id equals the configured current year. If none
                        // matches, SelectedYear becomes null and classes are requested with an
                        // empty year id.
                        SelectedYear = yearlist.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);
                    }
                }));
            }
        }
        /// <summary>
        /// 加载班级列表
        /// </summary>
        void LoadClassList()
        {
            // Uses the selected year's id, or an empty string when no year is selected.
            var handler = new GetClassListForFilterHandler(selectedYear != null ? selectedYear.Id : string.Empty, string.Empty, false);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucAddStudent.Dispatcher.Invoke(new Action(() =>
                {
                    var classList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    // The list is cleared before refilling so it holds only classes of the current
                    // request.
                    ClassList.Clear();
                    foreach (var item in classList)
                    {
                        ClassList.Add(item);
                    }
                    if (classList != null && classList.Count > 0)
                    {
                        // If the view provides a ClassId, the matching class is preselected, which
                        // gives null when no class matches; otherwise the first class is selected.
                        if (string.IsNullOrEmpty(ucAddStudent.ClassId))
                        {
                            SelectedClass = classList[0];
                        }
                        else
                        {
                            SelectedClass = classList.FirstOrDefault(p => p.Id == ucAddStudent.ClassId);
                        }
                    }
                }));
            }
        }
        #endregion

    }
}
