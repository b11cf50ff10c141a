/*
 * Loads the current school year's grades from the server into a bound collection and lets the user
 * add, rename and delete grades. The Loaded command captures the view and its progress bar, then
 * calls LoadData. LoadData runs LoadGradeList on a worker thread, which fetches the list and
 * replaces the collection through the view's dispatcher; a continuation then hides the progress
 * bar. Rename and delete post asynchronously and handle their results on the UI thread via
 * BeginInvoke. After a successful add or delete the list is reloaded and the view's OnGradeChanged
 * is called, while a rename edits the row's model in place.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.Modules.BaseInfoManage.Views.ClassInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.ShareLibrary.Views;
using IxroVo.CoreLibrary.PublicLib;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.ClassInfo
{
    /// <summary>
    /// Lists the grades of the current school year. ucGradeList and ixrovoProgressBar stay null
    /// until UCGradeListLoadedCommand runs, so the other commands must not run before the view's
    /// Loaded event.
    /// </summary>
    public class UCGradeListViewModel
    {
        #region 私有方法

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            //新开线程加载并解析数据
            Task.Factory.StartNew(LoadGradeList)
                .ContinueWith((t) =>
                {
                    //回到界面主线程关闭进度条
                    ucGradeList.Dispatcher.Invoke(new Action(() =>
                     {
                         // The continuation has no status filter, so it runs even if LoadGradeList
                         // threw or got a failing response, and the progress bar is hidden in
                         // every case.
                         ixrovoProgressBar.Visibility = Visibility.Collapsed;
                     }));
                });
        }

        /// <summary>
        /// 加载每页数据
        /// </summary>
        private void LoadGradeList()
        {
            //加载年级
            GetGradeListHandler handler = new GetGradeListHandler(ConfigBase.CurrentYearId);
            // This request returns its response directly, but it runs on the worker thread started
            // by LoadData, so waiting here does not block the UI.
            var response = handler.GetWithJWT();
            // A null response or any status other than 1 leaves the existing list untouched and
            // shows the user nothing.
            if (response != null && response.ResponseStatus == 1)
            {
                // Deserializing and refilling happen inside the dispatcher call because GradeList
                // is bound to the view and must be changed on its thread.
                ucGradeList.Dispatcher.Invoke(new Action(()=>
                {
                    var model = JsonHelper.ToObject<List<GradeListModel>>(response.Data.ToString());
                    // Clearing and re-adding keeps the same collection instance, so bindings stay
                    // attached; each Add raises its own change notification.
                    GradeList.Clear();
                    foreach (var item in model)
                    {
                        GradeList.Add(item);
                    }
                }));
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 年级集合字段
        /// </summary>
        private ObservableCollection<GradeListModel> gradeList;
        /// <summary>
        /// 年级集合属性
        /// </summary>
        public ObservableCollection<GradeListModel> GradeList
        {
            get
            {
                // GradeList has no setter, so this lazily created instance is the only collection
                // ever exposed.
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<GradeListModel>();
                }

                return gradeList;
            }
        }

        #endregion

        #region 命令

        private UCGradeList ucGradeList = null;
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;

        /// <summary>
        /// 加载事件
        /// </summary>
        public ICommand UCGradeListLoadedCommand
        {
            get
            {
                // Each read of the property builds a new command. The parameter must be the
                // UCGradeList view itself, or the cast throws.
                return new RelayCommand<Object>(x =>
                    {
                        ucGradeList = (UCGradeList)x;
                        // The view must contain an element named "ixrovoProgressBar" of this type.
                        // Otherwise the field is null and every later Visibility assignment
                        // throws.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucGradeList.FindName("ixrovoProgressBar");
                        LoadData();
                    });
            }
        }

        /// <summary>
        /// 新增年级
        /// </summary>
        public ICommand CrateGradeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The dialog receives a copy of the current grades made by ToList, so nothing
                    // it does changes GradeList directly.
                    AddGradeWindow window = new AddGradeWindow(ConfigBase.CurrentYearId, GradeList.ToList())
                    {
                        Owner = Window.GetWindow(ucGradeList)
                    };
                    // Only a true dialog result triggers the reload. Cancelling leaves the list
                    // and progress bar as they are.
                    if ((bool)window.ShowDialog())
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                        // LoadData returns at once, so OnGradeChanged runs before the reloaded
                        // list arrives.
                        LoadData();
                        //刷新主界面数据
                        ucGradeList.OnGradeChanged();
                    }
                });
            }
        }

        /// <summary>
        /// 修改年级名称
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                    {
                        // The parameter is the clicked row's model. On success its GradeName is
                        // changed in place instead of reloading the whole list.
                        GradeListModel model = (GradeListModel)x;
                        UpdateNameWindow updateWindow = new UpdateNameWindow("年级名称", model.GradeName, false);
                        updateWindow.Owner = Window.GetWindow(ucGradeList);
                        if ((bool)updateWindow.ShowDialog())
                        {
                            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                            Dictionary<string, string> d = new Dictionary<string, string>();
                            d.Add("gradeId", model.GradeId);
                            d.Add("gradeName", updateWindow.InputContent);
                            UpdateGradeNameHandler handler = new UpdateGradeNameHandler();
                            // The post does not wait for the reply. The callback switches to the
                            // UI thread through BeginInvoke before touching the progress bar, the
                            // model or any message box.
                            handler.PostWithJWTAsync(d, (Action<HttpResponseModel>)(result =>
                            {
                                ucGradeList.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        // The reply data is turned into a string and parsed as the
                                        // same status enum used when adding a grade. Its value
                                        // picks which of the branches below runs.
                                        E_AddGrade_Status status = JsonHelper.ToObject<E_AddGrade_Status>(result.Data.ToString());

                                        //判定是否重复
                                        if (status == E_AddGrade_Status.添加成功)
                                        {
                                            // Only the success status changes the name. All other
                                            // outcomes leave the old name in place and show a
                                            // message.
                                            model.GradeName = updateWindow.InputContent;
                                        }
                                        else if (status == E_AddGrade_Status.名称重复)
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "年级名称重复");
                                        }
                                        else if (status == E_AddGrade_Status.必须以班结尾)
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "年级名称必须以班结尾");
                                        }
                                        else
                                        {
                                            // Any status not handled above falls back to the
                                            // generic failure message.
                                            IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "修改失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "修改失败");
                                    }
                                }));
                            }));

                        }
                    });
            }
        }

        /// <summary>
        /// 删除年级
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    // Deletion first requires the password dialog. A false result means no request
                    // is sent and nothing changes.
                    var pswWindow = new PasswordWindow();
                    pswWindow.Owner = Window.GetWindow(ucGradeList);
                    if ((bool)pswWindow.ShowDialog())
                    {
                        GradeListModel model = (GradeListModel)x;

                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                        // The request carries the grade's id together with the current user's id.
                        PubDelModel delModel = new PubDelModel() { Id = model.GradeId, UserId = ConfigBase.UserId };
                        DelGradeHandler handler = new DelGradeHandler();
                        handler.PostWithJWTAsync(delModel, (Action<HttpResponseModel>)(result =>
                        {
                            ucGradeList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    // The reply data must convert to a boolean. True means the
                                    // grade was deleted; false shows the failure message.
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // Unlike the add path, the progress bar is not made
                                        // visible again for this reload. The message box can
                                        // appear before the refreshed list arrives.
                                        LoadData();
                                        IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "删除成功");
                                        //刷新主界面数据
                                        ucGradeList.OnGradeChanged();
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "删除失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucGradeList), "删除失败");
                                }
                            }));
                        }));
                    }
                });
            }
        }

        #endregion
    }
}
