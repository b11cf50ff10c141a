/*
 * Backs the dialog for hand-editing teachers' work times within one week. The loaded command must
 * run first: it takes the window, its progress bar, the week and the teacher rows from the window.
 * The other commands use the window it stores without checking it. The OK command gathers only the
 * work-time entries flagged as changed and posts them through ArrangeWorkTimeHandler. It closes
 * the dialog with a true result only when the server reports success, and with nothing changed it
 * closes with false.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Models;
using Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.ArrangeWorkTime
{
    public class ManualArrangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the loaded command, and dereferenced by both other commands, so they assume
        /// the window has loaded.
        /// </summary>
        private ManualArrangeWindow manualArrangeWindow;
        private IxroVoSprocketProgressBar ixrovoProgressBar;                              //加载进度条

        /// <summary>
        /// Created on first read and never replaced, so the bound view keeps one instance while
        /// rows are added.
        /// </summary>
        private ObservableCollection<ArrangeTeacherlistModel> arrangeTeacherList;
        public ObservableCollection<ArrangeTeacherlistModel> ArrangeTeacherList
        {
            get
            {
                if (arrangeTeacherList == null)
                {
                    arrangeTeacherList = new ObservableCollection<ArrangeTeacherlistModel>();
                }
                return arrangeTeacherList;
            }
        }


        private DateRangeModel selectedDateRange;
        public DateRangeModel SelectedDateRange
        {
            get
            {
                return this.selectedDateRange;
            }
            set
            {
                this.selectedDateRange = value;
                this.RaisePropertyChanged("SelectedDateRange");
            }
        }

        public ICommand ManualArrangeWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    manualArrangeWindow = (ManualArrangeWindow)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)manualArrangeWindow.FindName("ixrovoProgressBar");
                    // The week is taken from the window as it stands, and the setter raises the
                    // change notification.
                    SelectedDateRange = manualArrangeWindow.SelectedDateRange;
                    // Rows are added in a queued dispatcher callback, so the loaded handler
                    // returns before the list fills.
                    manualArrangeWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        int i = 1;
                        foreach (var item in manualArrangeWindow.ArrangeTeacherList)
                        {
                            // Because i starts at 1, ConfigBase.DoEvents runs just before the
                            // 25th, 50th and later rows are added, once per 25 rows.
                            if (i % 25 == 0)
                            {
                                ConfigBase.DoEvents();
                            }
                            ArrangeTeacherList.Add(item);
                            i++;
                        }
                        // Hidden only after every row has been added.
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Setting DialogResult on a modal WPF window closes it and returns false to
                    // the caller.
                    manualArrangeWindow.DialogResult = false;
                });
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    List<ManualArrangleWorkTimeModel> manualArrangeList = new List<ManualArrangleWorkTimeModel>();
                    foreach (var item in ArrangeTeacherList)                                    //获取修改后的数据源
                    {
                        foreach (var date in item.ArrangeWorkTimeList)
                        {
                            // Only entries flagged IsChanged are sent, each with its own WorkDate
                            // and WorkTimeId. A teacher with 7 entries of which 2 were edited
                            // contributes 2 records.
                            if (date.IsChanged)
                            {
                                ManualArrangleWorkTimeModel manualArrangeWorkTimeModel = new ManualArrangleWorkTimeModel()
                                {
                                    TeacherId = item.TeacherId,
                                    WorkDate = date.WorkDate,
                                    WorkTimeId = date.WorkTimeId
                                };


                                manualArrangeList.Add(manualArrangeWorkTimeModel);
                            }
                        }
                    }
                    // With no changed entries, nothing is posted and the dialog closes with false.
                    if (manualArrangeList.Count > 0)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        //调用保存排班
                        ArrangeWorkTimeHandler arrangeWorkTimeHandler = new ArrangeWorkTimeHandler();
                        arrangeWorkTimeHandler.PostWithJWTAsync(manualArrangeList, (result) =>
                        {
                            // The result handling runs synchronously on the window's dispatcher
                            // because it touches window controls and DialogResult.
                            manualArrangeWindow.Dispatcher.Invoke(new Action(() =>
                            {
                                // Success needs a non-null result, ResponseStatus 1 and Data
                                // converting to true. Any other outcome shows the failure message
                                // and leaves the dialog open with the edits in place.
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        IxroVoMessageBox.Show(manualArrangeWindow, "排班成功");
                                        manualArrangeWindow.DialogResult = true;
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(manualArrangeWindow, "排班失败");
                                    }

                                }
                                else
                                {
                                    IxroVoMessageBox.Show(manualArrangeWindow, "排班失败");
                                }
                                // Runs in every branch, including after DialogResult has been set
                                // to true.
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                            }));
                        });
                    }
                    else
                    {
                        manualArrangeWindow.DialogResult = false;
                    }
                });
            }
        }

    }
}
