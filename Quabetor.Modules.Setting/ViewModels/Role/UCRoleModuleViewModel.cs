/*
 * Drives a WPF screen for granting modules to roles: roles fill a combo box, and each role's
 * modules appear as a two-level tree of tri-state check boxes. The Loaded command grabs the named
 * controls, hooks the combo box drop-down events and calls Init, which loads roles and then
 * modules on a worker task and pushes results to the UI thread through the control's Dispatcher.
 * Check-box clicks keep parent and child states consistent, and Save posts the ticked module ids
 * for the selected role. Add and Delete call the server and then rerun Init, and closing the
 * drop-down on a different role reloads only the modules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.HomePage;
using Quabetor.HttpRequest.Models.Role;
using IxroVo.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using Quabetor.Modules.Setting.Views.Role;
using IxroVo.CoreLibrary.CoreBase;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using IxroVo.CoreLibrary.PublicLib;

namespace Quabetor.Modules.Setting.ViewModels.Role
{
    /// <summary>
    /// UCRoleModuleViewModel
    /// </summary>
    public class UCRoleModuleViewModel : ViewModelBase
    {
        /// <summary>
        /// UC
        /// </summary>
        private UCRoleModule ucRoleModule = null;

        /// <summary>
        /// 是否已加载
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// 进度条
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;

        /// <summary>
        /// CBoxRole
        /// </summary>
        private ComboBox cBoxRole = null;

        /// <summary>
        /// 角色集合
        /// </summary>
        private ObservableCollection<DicModel> roleList = null;
        /// <summary>
        /// 角色集合
        /// </summary>
        public ObservableCollection<DicModel> RoleList
        {
            get
            {
                // Created on first read and then the same instance is returned, so bindings stay
                // attached while LoadRoleList clears and refills it.
                if (roleList == null)
                {
                    roleList = new ObservableCollection<DicModel>();
                }
                return roleList;
            }
        }

        /// <summary>
        /// 选中角色
        /// </summary>
        private DicModel selectedRole = null;
        /// <summary>
        /// 选中角色
        /// </summary>
        public DicModel SelectedRole
        {
            get
            {
                return selectedRole;
            }
            set
            {
                selectedRole = value;
                // Raising the change lets the combo box show a selection made in code, such as the
                // first role picked by LoadRoleList.
                RaisePropertyChanged("SelectedRole");
            }
        }

        /// <summary>
        /// 模块集合
        /// </summary>
        private ObservableCollection<LocalModuleModel> moduleList = null;
        /// <summary>
        /// 模块集合
        /// </summary>
        public ObservableCollection<LocalModuleModel> ModuleList
        {
            get
            {
                // Lazily created like RoleList; LoadModuleList clears and refills this one
                // instance rather than replacing it.
                if (moduleList == null)
                {
                    moduleList = new ObservableCollection<LocalModuleModel>();
                }
                return moduleList;
            }
        }

        /// <summary>
        /// UCRoleModule加载后
        /// </summary>
        public ICommand UCRoleModuleLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Loaded can fire again when the control re-enters the visual tree; the flag
                    // stops the drop-down handlers being attached twice and Init running again.
                    if (!isLoaded)
                    {
                        // The command parameter is expected to be the UCRoleModule itself, and
                        // FindName looks up its named child elements.
                        ucRoleModule = (UCRoleModule)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucRoleModule.FindName("ixrovoProgressBar");
                        cBoxRole = (ComboBox)ucRoleModule.FindName("cBoxRole");
                        // The Opened/Closed pair lets the handlers compare the role before and
                        // after the user picks from the list.
                        cBoxRole.DropDownOpened += new EventHandler(CBoxRole_DropDownOpened);
                        cBoxRole.DropDownClosed += new EventHandler(cBoxRole_DropDownClosed);
                        isLoaded = true;
                        // Init runs only after the fields are set, because its background work
                        // uses ucRoleModule.Dispatcher and the progress bar.
                        Init();
                    }
                });
            }
        }

        /// <summary>
        /// 更新角色模块关系命令
        /// </summary>
        public ICommand UpdateRoleModuleCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the module whose box was clicked, and its IsChecked is read
                    // as the state after the click.
                    LocalModuleModel currentModule = (LocalModuleModel)x;
                    if (selectedRole != null && !string.IsNullOrWhiteSpace(selectedRole.Id))
                    {
                        // A top-level module pushes its new state down to all its children, while
                        // a child recomputes its parent from all siblings.
                        if (currentModule.IsChecked.Value)
                        {
                            if (currentModule.ParentModule == null)
                            {
                                foreach (var item in currentModule.SubModuleList)
                                {
                                    item.IsChecked = true;
                                }
                            }
                            else if (currentModule.ParentModule.SubModuleList.All(p => p.IsChecked == true))
                            {
                                // Example: the last of three children gets ticked while the other
                                // two are already true, so the parent becomes true.
                                currentModule.ParentModule.IsChecked = true;
                            }
                            else
                            {
                                // Any mix of ticked and unticked children leaves the parent
                                // half-checked (null).
                                currentModule.ParentModule.IsChecked = null;
                            }
                        }
                        else
                        {
                            if (currentModule.ParentModule == null)
                            {
                                // Unticking a top-level module clears every child, mirroring the
                                // tick case above.
                                foreach (var item in currentModule.SubModuleList)
                                {
                                    item.IsChecked = false;
                                }
                            }
                            else if (currentModule.ParentModule.SubModuleList.All(t => t.IsChecked == false))
                            {
                                // The parent only turns false once no child is left true or null.
                                currentModule.ParentModule.IsChecked = false;
                            }
                            else
                            {
                                currentModule.ParentModule.IsChecked = null;
                            }
                        }
                    }
                    else
                    {
                        // Without a role nothing cascades; the clicked box keeps its new state and
                        // only the message is shown.
                        IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["PleaseSelectRole"].ToString());
                    }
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
                return new RelayCommand(() =>
                {
                    if (selectedRole != null && !string.IsNullOrWhiteSpace(SelectedRole.Id))
                    {
                        try
                        {
                            // The bar is hidden again either in the response callback or in the
                            // catch block below.
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            List<string> moduleIdList = new List<string>();
                            // A top-level id is sent only when its box is true, so a half-checked
                            // parent is left out while its ticked children are still listed; e.g.
                            // children true and false give a null parent and only the first
                            // child's id.
                            foreach (var item in moduleList)
                            {
                                if (item.IsChecked.HasValue)
                                {
                                    if (item.IsChecked.Value)
                                    {
                                        moduleIdList.Add(item.ModuleId);
                                    }
                                }
                                // Children are scanned whatever the parent's state, so every
                                // ticked child id is included.
                                foreach (var item2 in item.SubModuleList)
                                {
                                    if (item2.IsChecked.HasValue)
                                    {
                                        if (item2.IsChecked.Value)
                                        {
                                            moduleIdList.Add(item2.ModuleId);
                                        }
                                    }
                                }
                            }
                            // The request carries the selected role id with every ticked module id
                            // collected above.
                            AddRoleModuleModel parms = new AddRoleModuleModel
                            {
                                RoleId = SelectedRole.Id,
                                ModuleIdList = moduleIdList
                            };
                            AddRoleModuleHandler addRoleModuleHandler = new AddRoleModuleHandler();
                            addRoleModuleHandler.PostWithJWTAsync(parms, new Action<HttpResponseModel>((result) =>
                            {
                                // BeginInvoke queues the result handling on the control's UI
                                // thread, whichever thread the handler runs the callback on.
                                ucRoleModule.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // Success needs ResponseStatus 1 and Data converting to true;
                                    // both other outcomes show the same failure message.
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        bool success = Convert.ToBoolean(result.Data);
                                        if (success)
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["AddRoleModuleSuccess"].ToString());
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["AddRoleModuleFail"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["AddRoleModuleFail"].ToString());
                                    }
                                    // Hiding the bar here covers each outcome of the response.
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                }));
                            }));
                        }
                        catch (Exception ex)
                        {
                            // Only exceptions thrown while building or starting the request reach
                            // here; anything thrown later inside the callback is not caught by
                            // this block.
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["AddRoleModuleFail"].ToString());
                            LogHelper.Error(ex);
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["PleaseSelectRole"].ToString());
                    }
                });
            }
        }

        /// <summary>
        /// 新增角色命令
        /// </summary>
        public ICommand AddRoleCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AddRoleWindow addRoleWin = new AddRoleWindow();
                    // Owning the dialog by the window that holds this control keeps it tied to
                    // that window while ShowDialog blocks.
                    addRoleWin.Owner = Window.GetWindow(ucRoleModule);
                    // ShowDialog returns a nullable bool; the request is sent only when it comes
                    // back true.
                    if (addRoleWin.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // The role id is generated on the client as a new Guid, the name comes
                        // from the dialog's input and the school id from ConfigBase.
                        AddRoleModel parms = new AddRoleModel
                        {
                            RoleId = Guid.NewGuid().ToString(),
                            RoleName = addRoleWin.InputContent,
                            SchoolId = ConfigBase.SchoolId
                        };
                        AddRoleHandler addRoleHandler = new AddRoleHandler();
                        addRoleHandler.PostWithJWTAsync(parms, new Action<HttpResponseModel>((result) =>
                        {
                            ucRoleModule.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    bool success = Convert.ToBoolean(result.Data);
                                    if (success)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), "新增角色成功");
                                        // Init reloads roles and then modules, so the selection
                                        // resets to the first role in the refreshed list.
                                        Init();
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), "新增角色失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), "新增角色失败");
                                }
                                // The bar is collapsed on each outcome of the add request.
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        }));
                    }
                });
            }
        }

        /// <summary>
        /// 删除角色命令
        /// </summary>
        public ICommand DeleteRoleCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (selectedRole != null && !string.IsNullOrWhiteSpace(selectedRole.Id))
                    {
                        // Deletion goes ahead only when the user answers OK in the confirmation
                        // box.
                        IxroVoMessageBoxResult result = IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["IsDeleteRole"].ToString() + "？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question);
                        if (result == IxroVoMessageBoxResult.OK)
                        {
                            try
                            {
                                DelRoleHandler delRoleHandler = new DelRoleHandler();
                                // Only the role id is posted; the outcome is handled on the UI
                                // thread like the other commands.
                                delRoleHandler.PostWithJWTAsync(selectedRole.Id, new Action<HttpResponseModel>((result2) =>
                                {
                                    ucRoleModule.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (result2 != null && result2.ResponseStatus == 1)
                                        {
                                            bool success = Convert.ToBoolean(result2.Data);
                                            if (success)
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["DeleteRoleSuccess"].ToString());
                                                // After a delete, Init refills the list and selects
                                                // its first remaining role, if any.
                                                Init();
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["DeleteRoleFail"].ToString());
                                            }
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["DeleteRoleFail"].ToString());
                                        }
                                    }));
                                }));
                            }
                            catch (Exception ex)
                            {
                                // This catch sees only synchronous failures of starting the
                                // request; this command never shows the progress bar.
                                IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["DeleteRoleFail"].ToString());
                                LogHelper.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucRoleModule), Application.Current.Resources["PleaseSelectRole"].ToString());
                    }
                });
            }
        }

        /// <summary>
        /// 角色下拉框关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cBoxRole_DropDownClosed(object sender, EventArgs e)
        {
            // Modules reload only when the role captured on opening and the current one are both
            // set and Equals reports them different; e.g. opening on role A and picking B reloads,
            // while reopening and closing on A does not.
            if (selectedRole != null && role != null && !selectedRole.Equals(role))
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // LoadModuleList runs on a worker task, and the continuation hides the bar whether
                // that load succeeded or threw.
                Task.Factory.StartNew(new Action(LoadModuleList)).ContinueWith(t =>
                {
                    // Invoke blocks the continuation until the bar is collapsed on the UI thread.
                    ucRoleModule.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
            }
        }

        /// <summary>
        /// 角色
        /// </summary>
        private DicModel role = null;

        /// <summary>
        /// 角色下拉框展开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CBoxRole_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot of the selection before the user picks, compared in
            // cBoxRole_DropDownClosed.
            role = selectedRole;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Roles load before modules because LoadModuleList reads selectedRole, which
            // LoadRoleList sets through a blocking Dispatcher.Invoke; if the token is cancelled
            // the two loads are skipped, but the last continuation has no token, so the bar is
            // still collapsed.
            Task.Factory.StartNew(new Action(LoadRoleList), ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                // With default continuation options this runs even if LoadRoleList threw, using
                // whatever role was selected before.
                LoadModuleList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                ucRoleModule.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载角色集合
        /// </summary>
        private void LoadRoleList()
        {
            // Roles are requested for the school id held in ConfigBase.
            GetRoleListHandler handler = new GetRoleListHandler(ConfigBase.SchoolId,false);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // The response Data is parsed from its JSON string form into DicModel items.
                List<DicModel> localRoleList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                // RoleList is bound to the UI, so it is changed on the UI thread; Invoke waits, so
                // the new selection is in place before the next step of Init.
                ucRoleModule.Dispatcher.Invoke(new Action(() =>
                {
                    RoleList.Clear();
                    foreach (DicModel item in localRoleList)
                    {
                        RoleList.Add(item);
                    }
                    // An empty result leaves SelectedRole as it was; otherwise the first role is
                    // selected.
                    if (RoleList.Count > 0)
                    {
                        SelectedRole = RoleList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载模块集合
        /// </summary>
        private void LoadModuleList()
        {
            // With no role selected an empty role id is sent.
            GetSchoolModuleListByRoleHandler handler = new GetSchoolModuleListByRoleHandler(ConfigBase.SchoolId, 
                selectedRole == null ? string.Empty : selectedRole.Id,HttpRequestBase.APPID);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<ModuleModel> schoolModuleList = JsonHelper.ToObject<List<ModuleModel>>(result.Data.ToString());
                ucRoleModule.Dispatcher.Invoke(new Action(() =>
                {
                    ModuleList.Clear();
                    foreach (ModuleModel item in schoolModuleList)
                    {
                        // Each server module becomes a LocalModuleModel node, and its children are
                        // built below it.
                        LocalModuleModel module = new LocalModuleModel
                        {
                            ModuleId = item.ModuleId,
                            ModuleTitle = item.ModuleTitle
                        };
                        List<LocalModuleModel> subModuleList = new List<LocalModuleModel>();
                        foreach (ModuleModel item2 in item.SubModuleList)
                        {
                            // Each child's state is the server's IsAllow flag, and ParentModule
                            // links back to the parent so UpdateRoleModuleCommand can recompute
                            // it.
                            LocalModuleModel module2 = new LocalModuleModel
                            {
                                ModuleId = item2.ModuleId,
                                ModuleTitle = item2.ModuleTitle,
                                ParentModule = module,
                                IsChecked = item2.IsAllow
                            };
                            subModuleList.Add(module2);
                        }
                        module.SubModuleList = subModuleList;
                        // The parent box is derived from its children: all true gives true, all
                        // false gives false, and any mix gives null (half-checked). For example,
                        // with children true, false and true the parent is null. A parent with no
                        // children takes the server's IsAllow flag for itself.
                        if (subModuleList.Count == 0)
                        {
                            module.IsChecked = item.IsAllow;
                        }
                        else if (subModuleList.All(p => p.IsChecked == true))
                        {
                            module.IsChecked = true;
                        }
                        else if (subModuleList.All(p => p.IsChecked == false))
                        {
                            module.IsChecked = false;
                        }
                        else
                        {
                            module.IsChecked = null;   //半选
                        }
                        // The module is added only after its own state has been derived from its
                        // children.
                        ModuleList.Add(module);
                    }
                }));
            }
        }
    }
}
