/*
 * Backs the school department list control: it loads the school's departments from an HTTP service
 * and lets the user add, rename, delete and reorder them. UCDepartmentListLoadedCommand is the
 * entry point; it stores the view and the progress bar, then starts the first load. Each change
 * command follows one pipeline. It may first confirm a dialog, then shows the progress bar and
 * posts a request on a background task. If the server reports success it reloads the list through
 * LoadDepartmentList, and it finally hides the bar through the view's dispatcher. DepartmentList
 * is the shared state, and LoadDepartmentList only ever clears and refills it on the UI thread.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherInfo;
using Quabetor.Modules.BaseInfoManage.Views.TeacherInfo;
using System.Windows;
using IxroVo.ShareLibrary.Views;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.TeacherInfo
{
    /// <summary>
    /// 学校部门列表视图模型
    /// </summary>
    public class UCDepartmentListViewModel
    {
        /// <summary>
        /// The view this model serves. It is the owner for every dialog, and its Dispatcher moves
        /// UI updates off the background tasks onto the UI thread.
        /// </summary>
        private UCDepartmentList ucDepartmentList;

        /// <summary>
        /// 进度条
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 部门列表
        /// </summary>
        private ObservableCollection<SchoolDepartmentListModel> departmentList;

        /// <summary>
        /// 部门列表
        /// </summary>
        public ObservableCollection<SchoolDepartmentListModel> DepartmentList
        {
            get
            {
                // Created lazily, so bindings and the Count, First and Last checks in the commands
                // see an empty collection rather than null before the first load.
                if (departmentList == null)
                    departmentList = new ObservableCollection<SchoolDepartmentListModel>();
                return departmentList;
            }
        }

        /// <summary>
        /// 学校部门列表加载请求命令
        /// </summary>
        public ICommand UCDepartmentListLoadedCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand instance; the command keeps
                // no state of its own beyond the fields it sets.
                return new RelayCommand<object>(x =>
                    {
                        // The view passes itself as the parameter. Every other command uses
                        // ucDepartmentList and ixrovoProgressBar, so this command has to run
                        // before any of them.
                        ucDepartmentList = (UCDepartmentList)x;
                        // The bar is found by its element name in the view's namescope and cast to
                        // the control library's progress bar type.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucDepartmentList.FindName("ixrovoProgressBar");
                        LoadData();
                    });
            }
        }

        /// <summary>
        /// 创建部门请求命令
        /// </summary>
        public ICommand CrateDepartmentCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // The new department goes after the highest existing order number, or gets
                        // 1 when the list is empty. For example, OrderNums 1, 2 and 5 give 6,
                        // whatever order the items are in.
                        int orderNum = 1;
                        if (DepartmentList.Count > 0)
                        {
                            orderNum = DepartmentList.OrderByDescending(p => p.OrderNum).First().OrderNum + 1;
                        }

                        //显示添加部门窗口
                        var addDepartmentWindow = new AddDepartmentWindow(orderNum);
                        // Owning the dialog by the view's window keeps it modal over that window.
                        addDepartmentWindow.Owner = Window.GetWindow(ucDepartmentList);

                        // ShowDialog returns a nullable bool; only a confirmed dialog (true) goes
                        // on to the request.
                        if ((bool)addDepartmentWindow.ShowDialog())
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            // The new Id is made on the client as a GUID string. The school comes
                            // from ConfigBase, the same value LoadDepartmentList queries by.
                            AddSchoolDepartmentModel addModel = new AddSchoolDepartmentModel()
                                {
                                    DepartmentName = addDepartmentWindow.DepartmentName,
                                    Id = Guid.NewGuid().ToString(),
                                    OrderNum = orderNum,
                                    SchoolId = IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId
                                };

                            // The request runs off the UI thread. It counts as successful only
                            // when a response came back with ResponseStatus 1 and its Data
                            // converts to true; anything else yields false.
                            Task.Factory.StartNew(() =>
                            {
                                AddSchoolDepartmentHandler addHandler = new AddSchoolDepartmentHandler();
                                var addResult = addHandler.PostWithJWT(addModel);
                                if (addResult != null && addResult.ResponseStatus == 1 && Convert.ToBoolean(addResult.Data))
                                    return true;
                                return false;
                            }).ContinueWith(t =>
                                {
                                    //获取部门列表
                                    if (t.Result)
                                    {
                                        // This runs on the background thread; LoadDepartmentList
                                        // marshals its own collection update to the UI thread.
                                        LoadDepartmentList();
                                    }
                                    return t.Result;
                                }).ContinueWith(t =>
                                    {
                                        // A plain ContinueWith runs whether the earlier task
                                        // returned true, returned false or faulted, so the bar is
                                        // hidden in every case. BeginInvoke is needed because
                                        // Visibility may only be set on the UI thread.
                                        ucDepartmentList.Dispatcher.BeginInvoke(new Action(() =>
                                            ixrovoProgressBar.Visibility = Visibility.Hidden));
                                    });
                        }
                    });
            }
        }

        /// <summary>
        /// 修改请求命令
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        SchoolDepartmentListModel departmentModel = (SchoolDepartmentListModel)x;
                        // The dialog is prefilled with the current name and order number, but only
                        // the edited name is posted, so this command never changes the order.
                        var addDepartmentWindow = new AddDepartmentWindow(departmentModel.DepartmentName, departmentModel.OrderNum);
                        addDepartmentWindow.Owner = Window.GetWindow(ucDepartmentList);

                        if ((bool)addDepartmentWindow.ShowDialog())
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            //请求更改数据库中数据
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // Only the department's Id and its new name are posted. The refreshed
                            // list then shows what the server stored.
                            dic.Add("departmentId", departmentModel.Id);
                            dic.Add("departmentName", addDepartmentWindow.DepartmentName);

                            Task.Factory.StartNew(() =>
                            {
                                UpdateDepartmentNameHandler updateHandler = new UpdateDepartmentNameHandler();
                                var updateResult = updateHandler.PostWithJWT(dic);
                                if (updateResult != null && updateResult.ResponseStatus == 1 && Convert.ToBoolean(updateResult.Data))
                                    return true;
                                return false;
                            }).ContinueWith(t =>
                                {
                                    //获取部门列表
                                    if (t.Result)
                                    {
                                        LoadDepartmentList();
                                    }
                                    return t.Result;
                                }).ContinueWith(t =>
                                    {
                                        ucDepartmentList.Dispatcher.BeginInvoke(new Action(() =>
                                            ixrovoProgressBar.Visibility = Visibility.Hidden));
                                    });
                        }
                    });
            }
        }

        /// <summary>
        /// 删除请求命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        //弹出密码窗口
                        PasswordWindow passwordWindow = new PasswordWindow();
                        // The password dialog must be confirmed before anything is sent.
                        // Cancelling leaves the list and the progress bar untouched.
                        passwordWindow.Owner = Window.GetWindow(ucDepartmentList);

                        //进行删除部门操作
                        if ((bool)passwordWindow.ShowDialog())
                        {
                            SchoolDepartmentListModel departmentModel = (SchoolDepartmentListModel)x;
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("departmentId", departmentModel.Id);
                            // Along with the department being deleted, the request carries the Id
                            // of the department that is currently last in the list, plus the
                            // current user's Id.
                            dic.Add("changeDepartmentId", DepartmentList.Last().Id);
                            dic.Add("userId", ConfigBase.UserId);

                            Task.Factory.StartNew(() =>
                            {
                                DelDepartmentHandler delHandler = new DelDepartmentHandler();
                                var delResult = delHandler.PostWithJWT(dic);
                                // Same success rule as the other commands: a non-null response,
                                // status 1 and Data convertible to true.
                                if (delResult != null && delResult.ResponseStatus == 1 && Convert.ToBoolean(delResult.Data))
                                    return true;
                                return false;
                            }).ContinueWith(t =>
                                {
                                    //获取部门列表
                                    if (t.Result)
                                    {
                                        LoadDepartmentList();
                                    }
                                    return t.Result;
                                }).ContinueWith(t =>
                                    {
                                        ucDepartmentList.Dispatcher.BeginInvoke(new Action(() =>
                                            ixrovoProgressBar.Visibility = Visibility.Hidden));
                                    });
                        }
                    }, x =>
                    {
                        // CanExecute allows deletion only when more than one department exists, a
                        // department was passed, and that department has a TeacherNum of zero. The
                        // count check comes first, so a single remaining department blocks
                        // deletion even for a valid parameter.
                        if (DepartmentList.Count == 1)
                        {
                            return false;
                        }
                        SchoolDepartmentListModel departmentModel = (SchoolDepartmentListModel)x;
                        if (departmentModel == null)
                        {
                            return false;
                        }
                        //如果部门教师人数等于零时可以删除
                        if (departmentModel.TeacherNum == 0)
                        {
                            return true;
                        }
                        return false;
                    });
            }
        }

        /// <summary>
        /// 上移请求命令
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        SchoolDepartmentListModel departmentModel = (SchoolDepartmentListModel)x;
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // Moving up posts this department's order number minus one, for example
                        // OrderNum 3 becomes a request for 2. Only this department's Id and target
                        // number are sent; the reload shows the resulting order for all
                        // departments.
                        int orderNum = departmentModel.OrderNum - 1;
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("departmentId", departmentModel.Id);
                        dic.Add("orderNum", orderNum.ToString());

                        Task.Factory.StartNew(() =>
                        {
                            UpdateDepartmentSortHandler upHandler = new UpdateDepartmentSortHandler();
                            var upResult = upHandler.PostWithJWT(dic);
                            if (upResult != null && upResult.ResponseStatus == 1 && Convert.ToBoolean(upResult.Data))
                                return true;
                            return false;
                        }).ContinueWith(t =>
                            {
                                // The list is reloaded only after a successful sort update; on
                                // failure the displayed order is left as it was.
                                if (t.Result)
                                {
                                    LoadDepartmentList();
                                }
                                return t.Result;
                            }).ContinueWith(t =>
                                {
                                    ucDepartmentList.Dispatcher.BeginInvoke(new Action(() =>
                                        ixrovoProgressBar.Visibility = Visibility.Hidden));
                                });

                    }, x =>
                    {
                        // Moving up is disabled for a missing parameter and for the first item in
                        // the list, since nothing is above it.
                        if (x == null || ((SchoolDepartmentListModel)x).Equals(DepartmentList.First()))
                        {
                            return false;
                        }
                        return true;
                    });
            }
        }

        /// <summary>
        /// 下移请求命令
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        SchoolDepartmentListModel departmentModel = (SchoolDepartmentListModel)x;
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // This mirrors MoveUpCommand, but posts the order number plus one, for
                        // example OrderNum 3 becomes a request for 4.
                        int orderNum = departmentModel.OrderNum + 1;
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("departmentId", departmentModel.Id);
                        dic.Add("orderNum", orderNum.ToString());

                        Task.Factory.StartNew(() =>
                        {
                            UpdateDepartmentSortHandler upHandler = new UpdateDepartmentSortHandler();
                            var upResult = upHandler.PostWithJWT(dic);
                            // The same success test decides whether the list is refreshed.
                            if (upResult != null && upResult.ResponseStatus == 1 && Convert.ToBoolean(upResult.Data))
                                return true;
                            return false;
                        }).ContinueWith(t =>
                            {
                                if (t.Result)
                                {
                                    LoadDepartmentList();
                                }
                                return t.Result;
                            }).ContinueWith(t =>
                                {
                                    ucDepartmentList.Dispatcher.BeginInvoke(new Action(() =>
                                        ixrovoProgressBar.Visibility = Visibility.Hidden));
                                });

                    }, x =>
                    {
                        // Moving down is disabled for a missing parameter and for the last item in
                        // the list.
                        if (x == null || ((SchoolDepartmentListModel)x).Equals(DepartmentList.Last()))
                        {
                            return false;
                        }
                        return true;
                    });
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            //显示加载进度条
            ixrovoProgressBar.Visibility = Visibility.Visible;

            //获取部门列表
            Task.Factory.StartNew(LoadDepartmentList).ContinueWith(t =>
                {
                    // The bar is hidden after the initial load ends, whether or not the request
                    // returned data.
                    ucDepartmentList.Dispatcher.BeginInvoke(new Action(() =>
                        ixrovoProgressBar.Visibility = Visibility.Hidden));
                });
        }

        /// <summary>
        /// 获取部门列表
        /// </summary>
        private void LoadDepartmentList()
        {
            //获取部门列表
            GetDepartmentListHandler handler = new GetDepartmentListHandler(IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId);
            // Fetches the departments of the configured school with a JWT-authenticated GET, on
            // whichever background thread called this method.
            var result = handler.GetWithJWT();
            // On a null response or any status other than 1 the current list is kept as is, and no
            // error is surfaced.
            if (result != null && result.ResponseStatus == 1)
            {
                // The response Data is turned into a string and deserialized as a JSON array of
                // department models.
                List<SchoolDepartmentListModel> list = JsonHelper.ToObject<List<SchoolDepartmentListModel>>(result.Data.ToString());
                // The synchronous Invoke blocks the background thread until the collection is
                // refilled. Because of that, the callers' later continuation hides the progress
                // bar only after the new list is shown.
                ucDepartmentList.Dispatcher.Invoke(new Action(() =>
                {
                    // The existing collection instance is cleared and refilled rather than
                    // replaced, so bindings to DepartmentList stay attached and receive change
                    // notifications.
                    DepartmentList.Clear();
                    foreach (var item in list)
                    {
                        DepartmentList.Add(item);
                    }
                }));
            }
        }
    }
}
