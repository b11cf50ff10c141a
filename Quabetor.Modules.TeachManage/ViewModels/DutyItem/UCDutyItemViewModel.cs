/*
 * Drives the duty-item list control. On load it records the control, finds its progress bar and
 * loads the school's duty items in a background task, offering to apply default items when the
 * school has none. Add and update open EditDutyItemWindow as a modal dialog, reject a name already
 * used by another item and post the item to the server. They change DutyItemList only after the
 * server reports a success status with a Data value that converts to true. Delete asks for
 * confirmation, posts the Id and removes the item on the same success check. Every command uses
 * the control stored by the load command as the dialog owner, so that command has to run first.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.DutyItem;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.ViewModels.DutyItem
{
    public class UCDutyItemViewModel
    {
        /// <summary>
        /// Assigned by the load command and used as owner for dialogs and message boxes and as the
        /// source of the dispatcher for background work.
        /// </summary>
        UCDutyItems ucDutyItems;
        IxroVoSprocketProgressBar ixrovoProgressBar;
        ObservableCollection<DutyItemModel> dutyItemList;
        /// <summary>
        /// Created lazily on first read and never replaced afterwards, so the view and the commands
        /// share one collection that is inserted into, removed from or cleared in place.
        /// </summary>
        public ObservableCollection<DutyItemModel> DutyItemList
        {
            get
            {
                if (dutyItemList == null)
                {
                    dutyItemList = new ObservableCollection<DutyItemModel>();
                }
                return dutyItemList;
            }
           
        }
        /// <summary>
        /// 值日项UC load
        /// </summary>
        public ICommand UCDutyItemsLoadedCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(x =>
                    {
                        ucDutyItems = (UCDutyItems)x;
                        // The progress bar is looked up by name, so it must exist in the control
                        // under "ixrovoProgressBar" before the list loads.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucDutyItems.FindName("ixrovoProgressBar");
                        LoadDutyItemList();
                    });
            }
        }

        /// <summary>
        /// 添加值日项
        /// </summary>
        public ICommand AddDutyItemCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                    {
                        // The parameterless constructor opens a blank dialog for a new item.
                        EditDutyItemWindow window = new EditDutyItemWindow();
                        window.Owner = Window.GetWindow(ucDutyItems);
                        // Only a true dialog result continues; a false result returns without
                        // changes.
                        if (window.ShowDialog().Value)
                        {
                            // The duplicate check compares names by exact string equality against
                            // the items already loaded in the list, not against the server.
                            if (DutyItemList.Any(p => p.ItemName == window.DutyName))
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucDutyItems), "值日项已存在");
                                return;
                            }
                            // The Id is generated on the client as a new GUID, and SchoolId comes
                            // from the global configuration.
                            DutyItemModel model = new DutyItemModel()
                            {
                                GradeLevels = window.GradeLevels,
                                GradeNames = window.GradeNames,
                                Id = Guid.NewGuid().ToString(),
                                Intro = window.Intro,
                                ItemName = window.DutyName,
                                SchoolId = ConfigBase.SchoolId,
                                
                            };
                            AddDutyItemHandler handler = new AddDutyItemHandler();
                            var result = handler.PostWithJWT(model);
                            // Success needs a response, a success status and Data that converts to
                            // true; only then is the new item placed at the top of the list,
                            // otherwise the list is left untouched without a message.
                            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success && Convert.ToBoolean(result.Data))
                            {
                                DutyItemList.Insert(0, model);
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(x =>
                    {
                        DutyItemModel model = (DutyItemModel)x;
                        // The dialog is prefilled with the item's current name, grade levels and
                        // intro.
                        EditDutyItemWindow window = new EditDutyItemWindow(model.ItemName, model.GradeLevels, model.Intro);
                        window.Owner = Window.GetWindow(ucDutyItems);
                        if (window.ShowDialog().Value)
                        {
                            // Unlike add, the item being edited is excluded by Id, so saving it
                            // with its own unchanged name passes the check.
                            if (DutyItemList.Any(p => p.ItemName == window.DutyName && p.Id != model.Id))
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucDutyItems), "值日项已存在");
                                return;
                            }
                            // A separate model is posted so the bound item keeps its old values if
                            // the request fails; it carries the original Id and is sent through
                            // the same handler used for adding.
                            DutyItemModel updataModel = new DutyItemModel()
                            {
                                GradeLevels = window.GradeLevels,
                                GradeNames = window.GradeNames,
                                Id = model.Id,
                                Intro = window.Intro,
                                ItemName = window.DutyName,
                                SchoolId = ConfigBase.SchoolId,
                            };
                            AddDutyItemHandler handler = new AddDutyItemHandler();
                            var result = handler.PostWithJWT(updataModel);
                            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success && Convert.ToBoolean(result.Data))
                            {
                                // The new values are copied onto the existing object instead of
                                // replacing it, so its position in the list stays the same.
                                model.GradeLevels = updataModel.GradeLevels;
                                model.GradeNames = updataModel.GradeNames;
                                model.Intro = updataModel.Intro;
                                model.ItemName = updataModel.ItemName;
                            }
                        }
                    });
            }
        }

        /// <summary>
        ///  删除值日项
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(x =>
                    {
                        DutyItemModel model = (DutyItemModel)x;
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucDutyItems), "确定要删除该值日项吗？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                        {
                            DelDutyItemHandler handler = new DelDutyItemHandler();
                            // Only the item's Id is sent to the server.
                            var result = handler.PostWithJWT(model.Id);
                            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success && Convert.ToBoolean(result.Data))
                            {
                                DutyItemList.Remove(model);
                            }
                        }
                    });
            }
        }
        #region method
        /// <summary>
        /// 加载值日项列表
        /// </summary>
        private void LoadDutyItemList()
        {
            // Shown on the UI thread before the background task starts; the continuation hides it
            // again.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            // The requests run off the UI thread, so every use of the control or the collection
            // goes through the control's Dispatcher.
            Task.Factory.StartNew(() =>
                {
                    GetDutyItemListHandler handler = new GetDutyItemListHandler(ConfigBase.SchoolId);
                    var result = handler.GetWithJWT();
                     // Starts as an empty list so that a failed request still leads to a cleared
                     // collection below.
                     List<DutyItemModel> list = new List<DutyItemModel>();
                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        list = JsonHelper.ToObject<List<DutyItemModel>>(result.Data.ToString());
                        // A null or empty parse result counts as the school having no duty items
                        // and triggers the offer of defaults.
                        if (list == null || list.Count == 0)
                        {
                            bool isSuccess = false;
                            // Invoke blocks until the user answers, so isSuccess is set before the
                            // background thread reads it.
                            ucDutyItems.Dispatcher.Invoke(new Action(() =>
                                {
                                    isSuccess = IxroVoMessageBox.Show(Window.GetWindow(ucDutyItems), "本园还没有值日项，是否使用默认值日项？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes;
                                }));
                            if (isSuccess)
                            {
                                UseDefaultDutyItemHandler handler1 = new UseDefaultDutyItemHandler();
                                // The default items are requested with the school Id; if this
                                // fails, list keeps the null or empty value from the first parse,
                                // which leaves the collection cleared.
                                result = handler1.PostWithJWT(ConfigBase.SchoolId);
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    list = JsonHelper.ToObject<List<DutyItemModel>>(result.Data.ToString());
                                }
                            }
                        }
                    }
                    // Clearing and re-adding replaces the contents on every load, including after
                    // a failed request.
                    ucDutyItems.Dispatcher.Invoke(new Action(() =>
                        {
                            DutyItemList.Clear();
                            if (list!= null && list.Count > 0)
                            {
                                foreach (var item in list)
                                {
                                    DutyItemList.Add(item);
                                }
                            }
                        }));
                }).ContinueWith(t =>
                    {
                        // ContinueWith runs whether the task completed or faulted, so the progress
                        // bar is hidden even if the load throws.
                        ucDutyItems.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                            }));
                    });
        }
        #endregion
    }
}
