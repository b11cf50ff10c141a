/*
 * Backs a WPF form for adding a new teacher or editing an existing one. It fetches the lists of
 * departments, classes, class positions and roles from the server and pre-selects entries, then
 * loads the teacher's record when editing. On save it checks that the phone number is not used by
 * another teacher before posting an add or an update. The loaded command must run first: it stores
 * the view, which every later method uses for dispatching, visibility changes, radio buttons and
 * dialogs. Saving stays disabled until the background load chain has finished and a teacher name
 * is entered.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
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
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.TeacherInfo
{
    public class UCAddTeacherViewModel : ViewModelBase
    {
        /// <summary>
        /// The hosting view, set only by UCAddTeacherLoadedCommand; until then the SelectedClass
        /// setter and every load or save method would fail on a null reference.
        /// </summary>
        private UCAddTeacher ucAddTeacher;
        /// <summary>
        /// Busy indicator found by name in the view and collapsed once the whole load chain
        /// finishes.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Set to true on the UI thread as the last step of LoadData; the save command's CanExecute
        /// returns false until then.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// A fresh GUID per view model, used as the new teacher's id when adding and as the id
        /// excluded from the duplicate-phone check.
        /// </summary>
        private string teacherId = Guid.NewGuid().ToString();

        #region 属性

        /// <summary>
        /// Read-only display of ConfigBase.SchoolName, filled when the view loads.
        /// </summary>
        private string schoolName;
        /// <summary>
        /// 学校名称
        /// </summary>
        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                schoolName = value;
                this.RaisePropertyChanged("SchoolName");
            }
        }
        private string teacherName;
        /// <summary>
        /// 教师姓名
        /// </summary>
        public string TeacherName
        {
            get { return teacherName; }
            set
            {
                teacherName = value;
                this.RaisePropertyChanged("TeacherName");
            }
        }
        private string phoneNumber;
        /// <summary>
        /// 电话号码
        /// </summary>
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                this.RaisePropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// The option collections are created on first read and filled on the UI thread by the Load
        /// methods.
        /// </summary>
        private ObservableCollection<DicModel> departmentList;

        public ObservableCollection<DicModel> DepartmentList
        {
            get
            {
                if (null == departmentList)
                {
                    departmentList = new ObservableCollection<DicModel>();
                }
                return departmentList;
            }
        }

        private DicModel selectedDepartment;

        public DicModel SelectedDepartment
        {
            get { return selectedDepartment; }
            set
            {
                selectedDepartment = value;
                this.RaisePropertyChanged("SelectedDepartment");
            }
        }

        private ObservableCollection<DicModel> classList;

        public ObservableCollection<DicModel> ClassList
        {
            get
            {
                if (null == classList)
                {
                    classList = new ObservableCollection<DicModel>();
                }
                return classList;
            }
        }


        private DicModel selectedClass;

        public DicModel SelectedClass
        {
            get { return selectedClass; }
            set
            {
                selectedClass = value;
                this.RaisePropertyChanged("SelectedClass");
                // A class entry whose Id is null or empty switches the form to the free-text
                // school position box; any other entry, or a null selection, shows the
                // class-position combo box instead.
                if (null != selectedClass && string.IsNullOrEmpty(selectedClass.Id))
                {
                    ucAddTeacher.txtSchoolPosition.Visibility = System.Windows.Visibility.Visible;
                    ucAddTeacher.cBoxClassPosition.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    ucAddTeacher.txtSchoolPosition.Visibility = System.Windows.Visibility.Collapsed;
                    ucAddTeacher.cBoxClassPosition.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private ObservableCollection<DicModel> classPositionList;

        public ObservableCollection<DicModel> ClassPositionList
        {
            get
            {
                if (null == classPositionList)
                {
                    classPositionList = new ObservableCollection<DicModel>();
                }
                return classPositionList;
            }
        }

        private DicModel selectedClassPosition;

        public DicModel SelectedClassPosition
        {
            get { return selectedClassPosition; }
            set
            {
                selectedClassPosition = value;
                this.RaisePropertyChanged("SelectedClassPosition");
            }
        }

        /// <summary>
        /// Free text sent to the server as SchoolDutyName, and filled back from it when editing a
        /// teacher who has no class.
        /// </summary>
        private string schoolPosition;
        /// <summary>
        /// 校内职务
        /// </summary>
        public string SchoolPosition
        {
            get { return schoolPosition; }
            set
            {
                schoolPosition = value;
                this.RaisePropertyChanged("SchoolPosition");
            }
        }

        private ObservableCollection<DicModel> roleList;

        public ObservableCollection<DicModel> RoleList
        {
            get
            {
                if (null == roleList)
                {
                    roleList = new ObservableCollection<DicModel>();
                }
                return roleList;
            }
        }

        private DicModel selectedRole;

        public DicModel SelectedRole
        {
            get { return selectedRole; }
            set
            {
                selectedRole = value;
                this.RaisePropertyChanged("SelectedRole");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 控件载入命令
        /// </summary>
        public ICommand UCAddTeacherLoadedCommand
        {
            get
            {
                // The command parameter must be the UCAddTeacher view itself, since it is cast
                // directly.
                return new RelayCommand<object>(x =>
                {
                    ucAddTeacher = (UCAddTeacher)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucAddTeacher.FindName("ixrovoProgressBar");
                    // Loading starts only after the view is stored, because every Load method
                    // dispatches through it.
                    SchoolName = ConfigBase.SchoolName;
                    LoadData();
                });
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // Built from the WPF MVVM Light RelayCommand, which re-evaluates CanExecute when
                // WPF requeries commands, so the button enables once isLoaded is set and a name is
                // present.
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                {
                    // Phone is optional: an empty or whitespace number skips both the format check
                    // and the duplicate check and saves directly.
                    if (!string.IsNullOrWhiteSpace(PhoneNumber))
                    {
                        if (!ValidateHelper.IsMobilePhoneNumber(PhoneNumber))
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucAddTeacher), "手机号码格式错误");
                            return;
                        }

                        //检查电话号码是否占用
                        var getSamePhoneTeacherHandler = new GetSamePhoneTeacherHandler(ucAddTeacher.IsNew ? teacherId : ucAddTeacher.Id, PhoneNumber);
                        // The id passed to the server is the teacher being saved (the new GUID or
                        // the edited id), so that teacher's own number does not count as a clash.
                        // The request is synchronous on the UI thread.
                        HttpResponseModel response = getSamePhoneTeacherHandler.GetWithJWT();
                        // If the check request fails or returns a status other than 1, neither
                        // branch runs and nothing is saved.
                        if (null != response && response.ResponseStatus == 1)
                        {
                            // A non-empty Data string is the name of the teacher already using the
                            // number; it is shown in a modal dialog and the save stops.
                            if (null != response.Data && response.Data.ToString() != string.Empty)
                            {
                                //获取使用该电话的教师名称
                                var message = response.Data.ToString();
                                var samePhoneWindow = new SamePhoneWindow(message);
                                samePhoneWindow.Owner = Window.GetWindow(ucAddTeacher);
                                samePhoneWindow.ShowDialog();
                                return;
                            }
                            else
                            {
                                // The IsNew flag on the view chooses between posting a new record
                                // and updating the existing one.
                                if (ucAddTeacher.IsNew)
                                {
                                    //添加教师
                                    AddTeacher();
                                }
                                else
                                {
                                    //修改教师
                                    UpdateTeacher();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ucAddTeacher.IsNew)
                        {
                            //添加教师
                            AddTeacher();
                        }
                        else
                        {
                            //修改教师
                            UpdateTeacher();
                        }
                    }
                }, () =>
                {
                    // Save is disabled until loading completes and the teacher name has
                    // non-whitespace text.
                    if (!isLoaded || string.IsNullOrWhiteSpace(TeacherName))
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
        private void LoadData()
        {
            // Each request runs on a pool thread in strict sequence. ContinueWith with default
            // options runs the next step whether the previous step succeeded or threw, so one
            // failed list still lets the rest load and the busy bar still hides.
            Task.Factory.StartNew(LoadDepartmentList)
                .ContinueWith(t =>
                {
                    LoadClassList();
                })
                .ContinueWith(t =>
                {
                    LoadClassPositionList();
                })
                .ContinueWith(t =>
                {
                    LoadRoleList();
                })
                .ContinueWith(t =>
                {
                    // The teacher record is loaded only after all four lists, so LoadTeacherInfo
                    // can match its ids against filled collections.
                    if (!ucAddTeacher.IsNew)
                    {
                        LoadTeacherInfo();
                    }
                })
                .ContinueWith(t =>
                {
                    // Dispatcher.Invoke is synchronous, so each step's UI updates are applied
                    // before the next step starts; this final step marks loading done and hides
                    // the progress bar.
                    ucAddTeacher.Dispatcher.Invoke(new Action(() =>
                        {
                            isLoaded = true;
                            ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                });
        }

        /// <summary>
        /// 加载系部列表
        /// </summary>
        private void LoadDepartmentList()
        {
            var getDepartmentListForSelectHandler = new GetDepartmentListForSelectHandler(ConfigBase.SchoolId);
            HttpResponseModel response = getDepartmentListForSelectHandler.GetWithJWT();
            if (null != response && response.ResponseStatus == 1)
            {
                // Unlike the other loaders, this one deserializes on the worker thread and does
                // not clear the list before adding.
                List<DicModel> modelList = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucAddTeacher.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var model in modelList)
                        {
                            DepartmentList.Add(model);
                        }
                        // For a new teacher the first department is pre-selected; when editing,
                        // LoadTeacherInfo selects the department later.
                        if (null != modelList && modelList.Count > 0 && ucAddTeacher.IsNew)
                        {
                            SelectedDepartment = modelList[0];
                        }
                    }));
            }
        }

        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            var getClassListForSelect = new GetClassListForSelectHandler(ConfigBase.SchoolId);
            HttpResponseModel response = getClassListForSelect.GetWithJWT();
            if (null != response && response.ResponseStatus == 1)
            {
                ucAddTeacher.Dispatcher.Invoke(new Action(() =>
                    {
                        // Setting SelectedClass here also triggers its setter's visibility switch,
                        // which is why this must run on the UI thread.
                        List<DicModel> modelList = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                        ClassList.Clear();
                        foreach (var model in modelList)
                        {
                            ClassList.Add(model);
                        }
                        // For a new teacher the first class is pre-selected; for example, a first
                        // entry with an empty Id would start the form in free-text school-position
                        // mode.
                        if (null != modelList && modelList.Count > 0 && ucAddTeacher.IsNew)
                        {
                            SelectedClass = modelList[0];
                        }
                    }));
            }
        }

        /// <summary>
        /// 加载班级职务
        /// </summary>
        private void LoadClassPositionList()
        {
            var getClassPositionListHandler = new GetClassPositionListHandler();
            HttpResponseModel response = getClassPositionListHandler.GetWithJWT();
            if (null != response && response.ResponseStatus == 1)
            {
                ucAddTeacher.Dispatcher.Invoke(new Action(() =>
                    {
                        List<DicModel> modelList = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());

                        ClassPositionList.Clear();
                        foreach (var model in modelList)
                        {
                            ClassPositionList.Add(model);
                        }
                        // For a new teacher the first class position is pre-selected; editing
                        // leaves the choice to LoadTeacherInfo.
                        if (null != modelList && modelList.Count > 0 && ucAddTeacher.IsNew)
                        {
                            SelectedClassPosition = modelList[0];
                        }
                    }));
            }
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        private void LoadRoleList()
        {
            // The role list is requested for the configured school.
            var getRoleListHandler = new GetRoleListHandler(ConfigBase.SchoolId, true);
            HttpResponseModel response = getRoleListHandler.GetWithJWT();
            if (null != response && response.ResponseStatus == 1)
            {
                ucAddTeacher.Dispatcher.Invoke(new Action(() =>
                    {
                        List<DicModel> modelList = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());

                        RoleList.Clear();
                        foreach (DicModel model in modelList)
                        {
                            RoleList.Add(model);
                        }
                        // For a new teacher the first role is pre-selected.
                        if (null != modelList && modelList.Count > 0 && ucAddTeacher.IsNew)
                        {
                            SelectedRole = modelList[0];
                        }
                    }));
            }
        }

        /// <summary>
        /// 加载教师信息
        /// </summary>
        private void LoadTeacherInfo()
        {
            var getTeacherInfoForUpdateHandle = new GetTeacherInfoForUpdateHandler(ucAddTeacher.Id);
            HttpResponseModel response = getTeacherInfoForUpdateHandle.GetWithJWT();
            if (null != response && response.ResponseStatus == 1)
            {
                ucAddTeacher.Dispatcher.Invoke(new Action(() =>
                {
                    // The edit form reads the same AddTeacherModel shape that AddTeacher and
                    // UpdateTeacher post.
                    AddTeacherModel model = JsonHelper.ToObject<AddTeacherModel>(response.Data.ToString());

                    TeacherName = model.TeacherName;
                    // Only the exact value "男" checks the male button; any other value, including
                    // null, checks the female one.
                    if (model.Sex == "男")
                    {
                        ucAddTeacher.rbtnMan.IsChecked = true;
                    }
                    else
                    {
                        ucAddTeacher.rbtnWoman.IsChecked = true;
                    }

                    PhoneNumber = model.Phone;

                    // Each selection falls back to the first entry when the stored id has no
                    // match, and is skipped when the list is empty.
                    if (DepartmentList.Count > 0)
                    {
                        var departmentModel = DepartmentList.FirstOrDefault(p => p.Id == model.DepartmentId);
                        if (null != departmentModel)
                        {
                            SelectedDepartment = departmentModel;
                        }
                        else
                        {
                            SelectedDepartment = DepartmentList[0];
                        }
                    }

                    if (ClassList.Count > 0)
                    {
                        // A stored class id means a class-based teacher: the class and its
                        // position are restored. An empty id means no class, so SchoolDutyName is
                        // restored as free text instead.
                        if (!string.IsNullOrEmpty(model.ClassId))
                        {
                            DicModel classModel = ClassList.FirstOrDefault(p => p.Id == model.ClassId);

                            if (null != classModel)
                            {
                                SelectedClass = classModel;
                                // The position id is numeric in the record and compared as text;
                                // for example, 2 matches an entry with Id "2". The fallback
                                // indexes ClassPositionList[0], so that list must not be empty
                                // here.
                                DicModel classPositionModel = ClassPositionList.FirstOrDefault(p => p.Id == model.ClassPositionId.ToString());
                                if (null != classPositionModel)
                                {
                                    SelectedClassPosition = classPositionModel;
                                }
                                else
                                {
                                    SelectedClassPosition = ClassPositionList[0];
                                }
                            }
                            else
                            {
                                SelectedClass = ClassList[0];
                                SelectedClassPosition = ClassPositionList[0];
                            }
                        }
                        else
                        {
                            // With no class in the record, the first class entry is selected; the
                            // school-position box appears only if that entry's Id is empty.
                            SelectedClass = ClassList[0];
                            SchoolPosition = model.SchoolDutyName;
                        }
                    }

                    if (RoleList.Count > 0)
                    {
                        // Role matching follows the same rule: the stored RoleId is matched by Id,
                        // otherwise the first role is used.
                        var modelTemp = RoleList.FirstOrDefault(p => p.Id == model.RoleId);
                        if (null != modelTemp)
                        {
                            SelectedRole = modelTemp;
                        }
                        else
                        {
                            SelectedRole = RoleList[0];
                        }
                    }
                }));
            }
        }

        private void AddTeacher()
        {
            AddTeacherModel param = new AddTeacherModel();

            // With no class selected, an empty class id is sent, which means no class.
            param.ClassId = null == selectedClass ? string.Empty : selectedClass.Id;
            // Class position ids are sent as integers: an entry with Id "3" sends 3, and no
            // selection sends 0. int.Parse throws on a non-numeric Id.
            param.ClassPositionId = null == selectedClassPosition ? 0 : int.Parse(selectedClassPosition.Id);
            param.DepartmentId = null == selectedDepartment ? string.Empty : selectedDepartment.Id;
            param.Phone = this.PhoneNumber;
            param.RoleId = null == selectedRole ? string.Empty : selectedRole.Id;
            param.SchoolDutyName = this.SchoolPosition;
            param.SchoolId = ConfigBase.SchoolId;
            // IsChecked is nullable and cast to bool; checked sends "男", unchecked sends "女".
            param.Sex = (bool)ucAddTeacher.rbtnMan.IsChecked ? "男" : "女";
            // The same GUID used in the phone check becomes the new teacher's id.
            param.TeacherId = teacherId;
            param.TeacherName = this.TeacherName;

            var addTeacherHandler = new AddTeacherHandler();
            HttpResponseModel response = addTeacherHandler.PostWithJWT(param);
            if (null != response && response.ResponseStatus == 1)
            {
                // Data is read as a boolean success flag: true closes the view through OnClosed,
                // false shows a save-failure message.
                if (Convert.ToBoolean(response.Data))
                {
                    ucAddTeacher.OnClosed();
                }
                else
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucAddTeacher), "保存失败");
                }
            }
        }

        private void UpdateTeacher()
        {
            AddTeacherModel param = new AddTeacherModel();

            // Builds the same payload as AddTeacher, but with the view's existing Id as TeacherId
            // so the server updates that record.
            param.ClassId = null == selectedClass ? string.Empty : selectedClass.Id;
            param.ClassPositionId = null == selectedClassPosition ? 0 : int.Parse(selectedClassPosition.Id);
            param.DepartmentId = null == selectedDepartment ? string.Empty : selectedDepartment.Id;
            param.Phone = this.PhoneNumber;
            param.RoleId = null == selectedRole ? string.Empty : selectedRole.Id;
            param.SchoolDutyName = this.SchoolPosition;
            param.SchoolId = ConfigBase.SchoolId;
            param.Sex = (bool)ucAddTeacher.rbtnMan.IsChecked ? "男" : "女";
            param.TeacherId = ucAddTeacher.Id;
            param.TeacherName = this.TeacherName;

            var updateTeacherHandler = new UpdateTeacherInfoHandler();
            HttpResponseModel response = updateTeacherHandler.PostWithJWT(param);
            if (null != response && response.ResponseStatus == 1)
            {
                if (Convert.ToBoolean(response.Data))
                {
                    ucAddTeacher.OnClosed();
                }
                else
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucAddTeacher), "保存失败");
                }
            }
            else
            {
                // Unlike AddTeacher, a failed or non-success response here also shows the
                // save-failure message.
                IxroVoMessageBox.Show(Window.GetWindow(ucAddTeacher), "保存失败");
            }
        }
        #endregion
    }
}
