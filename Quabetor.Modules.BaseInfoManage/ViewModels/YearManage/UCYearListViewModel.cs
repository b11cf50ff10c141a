/*
 * Drives the school-year list. On Loaded it caches the control and its progress bar and fetches
 * the years for the current school into YearList. UpdateCommand opens the edit control in a modal
 * TemplateWindow; when that control reports a successful save, it closes the window and reloads.
 * DeleteCommand asks for a password, refuses years that have classes, posts the delete and reloads
 * on success. Every reload goes through LoadData, which also hides the progress bar, so the delete
 * path relies on it to end the busy state.
 */
using IxroVo.ControlLibrary;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVo.ShareLibrary.Views;
using System.Collections.ObjectModel;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.BaseInfoManage.Views.YearManage;
using Quabetor.HttpRequest.Models.SchoolYear;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.YearManage
{
    public class UCYearListViewModel
    {
        #region 引用变量
        /// <summary>
        /// 用户控件
        /// </summary>
        UCYearList ucYearList;

        /// <summary>
        /// 进度条
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Dialog created by the latest Update; the edit control's Closed handler closes whichever
        /// window this field holds at that moment.
        /// </summary>
        TemplateWindow templateWindow;

        bool isLoaded;
        #endregion 引用变量 结束
        #region 绑定属性

        private ObservableCollection<SchoolYearListModel> yearList;
        /// <summary>
        /// Created on first read and never replaced, so the bound view keeps one instance and sees
        /// each Clear and Add.
        /// </summary>
        public ObservableCollection<SchoolYearListModel> YearList
        {
            get
            {
                if (yearList == null)
                {
                    yearList = new ObservableCollection<SchoolYearListModel>();
                }

                return yearList;
            }
        }

        #endregion

        #region 绑定命令
        /// <summary>
        /// 用户控件Loaded命令
        /// </summary>
        public ICommand UCYearListLoadedCommand
        {
            get
            {
                // Receives the control as parameter and caches it and its progress bar before the
                // first load, because LoadData uses both.
                return new RelayCommand<object>(x =>
                {
                    if (!isLoaded)
                    {
                        ucYearList = (UCYearList)x;

                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucYearList.FindName("ixrovoProgressBar");

                        this.LoadData();
                    }
                });
            }
        }
        /// <summary>
        /// 编辑命令
        /// </summary>
        public ICommand UpdateCommand
        {
            get 
            {
                return new RelayCommand<object>(x =>
                {
                    // The clicked row's item is passed to the edit control's constructor.
                    var model = (SchoolYearListModel)x;

                    UCEditYear ucEditYear = new UCEditYear(model);
                    // Subscribed before ShowDialog, which blocks until the window closes; the
                    // handler runs when the edit view model reports a successful save, then closes
                    // the dialog, reloads the list and confirms.
                    ucEditYear.Closed += (sender) =>
                    {
                        this.templateWindow.Close();

                        this.LoadData();

                        IxroVoMessageBox.Show(Window.GetWindow(ucYearList), "保存成功");
                    };
                    // Kept in the field so the Closed handler above can close it; setting Owner
                    // ties the dialog to the list's window.
                    templateWindow = new TemplateWindow();
                    this.templateWindow.Title = "修改学年信息";
                    this.templateWindow.Owner = Window.GetWindow(ucYearList);
                    this.templateWindow.AddChild(ucEditYear);
                    this.templateWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    //弹出密码框
                    Window passwordWindow = new PasswordWindow();
                    passwordWindow.Owner = Window.GetWindow(ucYearList);

                    // The deletion proceeds only when the password dialog returns true; cancelling
                    // leaves the list and server untouched.
                    if ((bool)passwordWindow.ShowDialog())
                    {
                        var yearInfo = (SchoolYearListModel)x;

                        //检查是否已经建了班级
                        if (yearInfo.ClassNum > 0)
                        {
                            // Years that already have classes (ClassNum above zero) are refused
                            // here without sending a request.
                            IxroVoMessageBox.Show(Window.GetWindow(ucYearList), "该学年已创建班级，不允许删除!");
                            return;
                        }

                        // After a successful delete the bar stays visible until LoadData hides it;
                        // the failure branches hide it directly.
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

                        PubDelModel pubModel = new PubDelModel()
                        {
                            Id = yearInfo.YearId,
                            UserId = ConfigBase.UserId
                        };

                        new DelSchoolYearHandler().PostWithJWTAsync(pubModel, (result) =>
                        {
                            this.ucYearList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Success needs a non-null result, status 1 and Data converting to
                                // true; every other outcome shows the DelFail resource text.
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // The reload refreshes the rows and hides the progress bar
                                        // when its own response is handled.
                                        LoadData();
                                        IxroVoMessageBox.Show(Window.GetWindow(ucYearList), Application.Current.Resources["DelSuccess"].ToString());
                                    }
                                    else
                                    {
                                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                                        IxroVoMessageBox.Show(Window.GetWindow(ucYearList), Application.Current.Resources["DelFail"].ToString());
                                    }
                                }
                                else
                                {
                                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                                    IxroVoMessageBox.Show(Window.GetWindow(ucYearList), Application.Current.Resources["DelFail"].ToString());
                                }
                            }));
                        });
                    }
                });
            }
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // Requests the years of the school in ConfigBase.SchoolId; the callback uses Invoke,
            // which waits until the UI thread has run the update.
            GetSchoolYearListHandler handler = new GetSchoolYearListHandler(ConfigBase.SchoolId);

            handler.GetWithJWTAsync((result) =>
            {
                ucYearList.Dispatcher.Invoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        // Data is turned back into text and parsed as a list of years; the
                        // collection is cleared only after a successful response, so a failed load
                        // keeps the old rows.
                        var list = JsonHelper.ToObject<List<SchoolYearListModel>>(result.Data.ToString());

                        this.YearList.Clear();

                        foreach (var item in list)
                        {
                            // Only the first item returned gets IsLast true; with three years the
                            // flags become true, false, false.
                            if (list.IndexOf(item) == 0)
                            {
                                item.IsLast = true;
                            }
                            else
                            {
                                item.IsLast = false;
                            }

                            this.YearList.Add(item);
                        }

                    }

                    // Hidden whether or not the load succeeded, which also ends the busy state
                    // left by a successful delete.
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }



        #endregion
    }
}
