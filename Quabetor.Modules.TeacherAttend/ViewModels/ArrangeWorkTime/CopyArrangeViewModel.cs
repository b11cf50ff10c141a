/*
 * Backs the dialog that copies teachers' work-time arrangements onto one or more chosen weeks. The
 * loaded command must run first: it takes the window, its progress bar, the week list, the
 * starting week and the teacher rows from the window, and every other command uses the window it
 * stores. The week-selection command keeps SelectedDateRanges in step with each week's IsSelected
 * flag and updates the week-count text. The OK command pairs every teacher with every selected
 * week to build per-date records. It posts them through ArrangeWorkTimeHandler and closes the
 * dialog with a true result only when the server reports success.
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
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.ArrangeWorkTime
{
    public class CopyArrangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the loaded command, and used without a null check by every other command, so
        /// those commands assume the window has already loaded.
        /// </summary>
        private CopyArrangeWindow copyArrangeWindow;
        private IxroVoSprocketProgressBar ixrovoProgressBar;                              //加载进度条

        /// <summary>
        /// Created on first read and never replaced, so the bound view keeps the same instance
        /// while rows are added to it.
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

        private List<DateRangeModel> dateRangeList;
        public List<DateRangeModel> DateRangeList
        {
            get
            {
                return this.dateRangeList;
            }
            set
            {
                this.dateRangeList = value;
                this.RaisePropertyChanged("DateRangeList");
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

        /// <summary>
        /// Holds the checked weeks in the order they were checked. OK copies onto each of them, and
        /// its first entry becomes SelectedDateRange.
        /// </summary>
        private ObservableCollection<DateRangeModel> selectedDateRanges;
        public ObservableCollection<DateRangeModel> SelectedDateRanges
        {
            get
            {
                if (selectedDateRanges ==  null)
                {
                    selectedDateRanges = new ObservableCollection<DateRangeModel>();
                }
                return selectedDateRanges;
            }
        }

        /// <summary>
        /// Each read of a command property builds a new command object.
        /// </summary>
        public ICommand CopyArrangeWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    copyArrangeWindow = (CopyArrangeWindow)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)copyArrangeWindow.FindName("ixrovoProgressBar");
                    DateRangeList = copyArrangeWindow.DateRangeList;
                    SelectedDateRange = copyArrangeWindow.SelectedDateRange;
                    // The window's current week starts checked and already in SelectedDateRanges,
                    // so OK works even if the user never touches the list. The window must supply
                    // a non-null week here, because it is dereferenced.
                    SelectedDateRange.IsSelected = true;                                                                //设置选中
                    SelectedDateRanges.Add(SelectedDateRange);
                    // The rows are added in a queued dispatcher callback rather than inline, so
                    // the loaded handler returns before the list fills.
                    copyArrangeWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        int i = 1;
                        foreach (var item in copyArrangeWindow.ArrangeTeacherList)
                        {
                            // Because i starts at 1, ConfigBase.DoEvents runs just before the
                            // 25th, 50th, 75th and later rows are added, once per 25 rows.
                            if (i % 25 == 0)
                            {
                                ConfigBase.DoEvents();
                            }
                            ArrangeTeacherList.Add(item);
                            i++;
                        }
                        // Hidden only after every row is in, so the bar stays up for the whole
                        // fill.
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
                    copyArrangeWindow.DialogResult = false;
                });
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // With no week checked, the message asks the user to choose weeks to copy, and
                    // nothing is posted.
                    if (SelectedDateRanges.Count == 0)
                    {
                        IxroVoMessageBox.Show(copyArrangeWindow, "请选择复制周次");
                        return;
                    }
                    List<ManualArrangleWorkTimeModel> manualArrangeList = new List<ManualArrangleWorkTimeModel>();
                    foreach (var item in ArrangeTeacherList)                                    //获取修改后的数据源
                    {
                        foreach (var dateRange in SelectedDateRanges)
                        {
                            // i runs from 0 up to the number of visible dates and indexes both the
                            // week's Dates and the teacher's ArrangeWorkTimeList. The teacher's
                            // i-th work time therefore lands on the week's i-th date. For example,
                            // 2 teachers and 3 checked weeks with 5 visible dates each give 2×3×5
                            // = 30 records.
                            for (var i = 0; i < dateRange.Dates.Count(p => p.Visible == Visibility.Visible); i ++)
                            {
                                ManualArrangleWorkTimeModel manualArrangeWorkTimeModel = new ManualArrangleWorkTimeModel()
                                {
                                    TeacherId = item.TeacherId,
                                    WorkDate = dateRange.Dates[i].Date,
                                    WorkTimeId =item.ArrangeWorkTimeList[i].WorkTimeId
                                };

                                manualArrangeList.Add(manualArrangeWorkTimeModel);
                            }
                        }
                    }
                    // If no records were built, for example with no teacher rows or no visible
                    // dates, nothing is posted and the dialog closes with false.
                    if (manualArrangeList.Count > 0)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        //调用复制排班
                        ArrangeWorkTimeHandler arrangeWorkTimeHandler = new ArrangeWorkTimeHandler();
                        arrangeWorkTimeHandler.PostWithJWTAsync(manualArrangeList, (result) =>
                        {
                            // The result handling runs synchronously on the window's dispatcher
                            // because it touches window controls and DialogResult.
                            copyArrangeWindow.Dispatcher.Invoke(new Action(() =>
                            {
                                // Success needs a non-null result, ResponseStatus 1 and Data
                                // converting to true. Any other outcome shows the failure message
                                // and leaves the dialog open so the user can retry.
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        IxroVoMessageBox.Show(copyArrangeWindow, "排班成功");
                                        copyArrangeWindow.DialogResult = true; 
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(copyArrangeWindow, "排班失败");
                                    }

                                }
                                else
                                {
                                    IxroVoMessageBox.Show(copyArrangeWindow, "排班失败");
                                }
                                // Runs in every branch, including after DialogResult has been set
                                // to true.
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                            }));
                        });
                    }
                    else
                    {
                        copyArrangeWindow.DialogResult = false;
                    }

                });
            }
        }

        /// <summary>
        /// 选取时间段
        /// </summary>
        public ICommand SelectDataRangeCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    DateRangeModel dateRangeModel = (DateRangeModel)x;
                    // The week's IsSelected is read as it stands when the command runs. A checked
                    // week is added, and an unchecked one is removed. Removing a week that is not
                    // in the list changes nothing, and a week passed twice while checked is added
                    // twice.
                    if (dateRangeModel.IsSelected)
                    {
                        SelectedDateRanges.Add(dateRangeModel);
                    }
                    else
                    {
                        SelectedDateRanges.Remove(dateRangeModel);
                    }
                    if (SelectedDateRanges.Count > 0)
                    {
                        // SelectedDateRange follows the first checked week. With 3 weeks checked,
                        // the label reads "等3周" beside it. With one week checked, the label is
                        // cleared.
                        SelectedDateRange = SelectedDateRanges[0];
                        if(SelectedDateRanges.Count > 1)
                        {
                            copyArrangeWindow.txtWeekCount.Text =string.Format("等{0}周",SelectedDateRanges.Count);
                        }
                        else
                        {
                            copyArrangeWindow.txtWeekCount.Text =string.Empty;
                        }
                    }
                    else
                    {
                        // With nothing checked, both the shown week and the label are cleared, and
                        // OK will refuse to run.
                        SelectedDateRange = null;
                        copyArrangeWindow.txtWeekCount.Text = string.Empty;
                    }
                });
            }
        }
    }
}
