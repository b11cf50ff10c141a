/*
 * Manages a list of music categories. The Loaded command captures the view and its progress bar,
 * then fetches all of the school's categories on a background task and fills MusicTypeList on the
 * UI thread. Add and update open EditMusicTypeWindow as a modal dialog and, once it is confirmed,
 * post the entered name and description. The local list is changed only when the server reports
 * status 1 with a true result. Delete asks for confirmation first and removes the item on success.
 * Every server callback goes through the view's Dispatcher, and each command uses the view
 * reference that the Loaded command sets.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Music;
using Quabetor.Modules.ResourceCenter.Views.Music;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.ResourceCenter.ViewModels.Music
{
    public class UCMusicTypeListViewModel : ViewModelBase
    {
        #region 私有字段
        /// <summary>
        /// 音乐分类列表页面
        /// </summary>
        UCMusicTypeList ucMusicTypeList;
        /// <summary>
        /// 进度条
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;
        #endregion

        #region 公共属性
        /// <summary>
        /// 音乐分类列表
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<MusicMenuModel> musicTypeList;
        /// <summary>
        /// Created on first read and never reassigned, so the bound list stays the same instance;
        /// LoadMusicTypeList clears and refills it.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MusicMenuModel> MusicTypeList
        {
            get 
            {
                if (musicTypeList == null)
                {
                    musicTypeList = new System.Collections.ObjectModel.ObservableCollection<MusicMenuModel>();
                }
                return musicTypeList; 
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 音乐分类页面加载完成
        /// </summary>
        public ICommand UCMusicTypeListLoadedCommand
        {
            get
            {
                // There is no guard here, so each Loaded event re-captures the view and progress
                // bar and reloads the whole list.
                return new RelayCommand<object>(x =>
                {
                    ucMusicTypeList = (UCMusicTypeList)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucMusicTypeList.FindName("ixrovoProgressBar");
                    // The continuation hides the progress bar whether the load succeeded or threw.
                    System.Threading.Tasks.Task.Factory.StartNew(LoadMusicTypeList).ContinueWith(t => 
                    {
                        ucMusicTypeList.Dispatcher.BeginInvoke(new Action(()=> 
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
                });
            }
        }
        /// <summary>
        /// 添加音乐分类命令
        /// </summary>
        public ICommand AddMusicTypeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EditMusicTypeWindow editMusicTypeWindow = new EditMusicTypeWindow();
                    editMusicTypeWindow.Owner = Window.GetWindow(ucMusicTypeList);
                    // Nothing is sent unless the dialog returns true.
                    if (editMusicTypeWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // The new category's id is generated here as a GUID, and the school id is
                        // sent as AdderId.
                        AddMusicMenu addModel = new AddMusicMenu();
                        addModel.AdderId = ConfigBase.SchoolId;
                        addModel.Des = editMusicTypeWindow.Des;
                        addModel.Id = Guid.NewGuid().ToString();
                        addModel.MenuName = editMusicTypeWindow.MusicTypeName;
                        var handler = new AddMusicTypeHandler();
                        handler.PostWithJWTAsync(addModel, result =>
                        {
                            ucMusicTypeList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // On success the item is built from the values just sent
                                        // and inserted at the top, so the list is not reloaded
                                        // from the server.
                                        MusicMenuModel model = new MusicMenuModel();
                                        model.AdderId = addModel.AdderId;
                                        model.Des = addModel.Des;
                                        model.MenuId = addModel.Id;
                                        model.MenuName = addModel.MenuName;
                                        this.MusicTypeList.Insert(0, model);
                                        return;
                                    }
                                    IxroVoMessageBox.Show(Window.GetWindow(ucMusicTypeList), "添加失败");
                                    return;
                                }
                                // A null result or a status other than 1 shows the same failure
                                // message as a false result.
                                IxroVoMessageBox.Show(Window.GetWindow(ucMusicTypeList), "添加失败");
                            }));

                        });
                    }
                });
            }
        }
        /// <summary>
        /// 修改音乐分类命令
        /// </summary>
        public ICommand UpdateMusicTypeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    MusicMenuModel musicMenuModel = (MusicMenuModel)x;
                    // The dialog opens pre-filled with the category's current name and
                    // description.
                    EditMusicTypeWindow editMusicTypeWindow = new EditMusicTypeWindow(musicMenuModel.MenuName, musicMenuModel.Des);
                    editMusicTypeWindow.Owner = Window.GetWindow(ucMusicTypeList);
                    if (editMusicTypeWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        AddMusicMenu addModel = new AddMusicMenu();
                        // Unlike adding, this sends ConfigBase.UserId as AdderId; the existing
                        // MenuId identifies which category to update.
                        addModel.AdderId = ConfigBase.UserId;
                        addModel.Des = editMusicTypeWindow.Des;
                        addModel.Id = musicMenuModel.MenuId;
                        addModel.MenuName = editMusicTypeWindow.MusicTypeName;
                        var handler = new UpdateMusicTypeHandler();
                        handler.PostWithJWTAsync(addModel, result =>
                        {
                            ucMusicTypeList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // The existing item is updated in place with the sent
                                        // values, not replaced or reloaded.
                                        musicMenuModel.MenuName = addModel.MenuName;
                                        musicMenuModel.Des = addModel.Des;
                                        return;
                                    }
                                    IxroVoMessageBox.Show(Window.GetWindow(ucMusicTypeList), "修改失败");
                                    return;
                                }
                                IxroVoMessageBox.Show(Window.GetWindow(ucMusicTypeList), "修改失败");
                            }));

                        });

                    }
                });
            }
        }
        /// <summary>
        /// 删除音乐分类命令
        /// </summary>
        public ICommand DeleteMusicTypeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    MusicMenuModel musicMenuModel = (MusicMenuModel)x;
                    // The prompt, caption and failure text come from application resources looked
                    // up by key.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucMusicTypeList),
                       Application.Current.Resources["IsDeleteMusicType"].ToString() + "？",
                       Application.Current.Resources["Prompt"].ToString(),
                       IxroVoMessageBoxButton.OKCancel,
                       IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        var handler = new DelMusicTypeHandler();
                        handler.PostWithJWTAsync(musicMenuModel.MenuId, result =>
                        {
                            ucMusicTypeList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // A null result or a status other than 1 shows no message; only a
                                // false result reports failure.
                                if (result != null&&result.ResponseStatus==1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        this.MusicTypeList.Remove(musicMenuModel);
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucMusicTypeList),
                                            Application.Current.Resources["DeleteMusicTypeFail"].ToString()) ;
                                    }
                                }
                            }));
                        });
                    }
                });
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 加载音乐分类
        /// </summary>
        void LoadMusicTypeList()
        {
            // Blocking request, run on a background task from the Loaded command; it returns every
            // category for the configured school.
            var handler = new GetAllMusicTypeHandler(ConfigBase.SchoolId);
            var result = handler.GetWithJWT();
            if (result != null&&result.ResponseStatus==1)
            {
                var data = JsonHelper.ToObject<List<MusicMenuModel>>(result.Data.ToString());
                // The list is replaced on the UI thread; a failed request leaves the current list
                // unchanged.
                ucMusicTypeList.Dispatcher.Invoke(new Action(() => {
                    this.MusicTypeList.Clear();
                    foreach (var item in data)
                    {
                        this.MusicTypeList.Add(item);
                    }
                }));

            }
        }
        #endregion
    }
}
