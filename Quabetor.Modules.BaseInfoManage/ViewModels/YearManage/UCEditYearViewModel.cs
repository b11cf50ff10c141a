/*
 * Backs the dialog that edits one school year and its two semesters. The Loaded command caches the
 * hosting control and its progress bar, and SaveCommand later uses both for message boxes, the
 * dispatcher and closing. SaveCommand is enabled only when the form passes basic checks. It then
 * rejects spans under 300 days, builds an update model that keeps the year and semester ids from
 * YearInfo, and posts it. The response is handled on the UI thread: success calls the control's
 * OnClosed, and anything else shows a message and leaves the dialog open.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quabetor.HttpRequest.Models;

using Quabetor.Modules.BaseInfoManage.Views.YearManage;
using Quabetor.HttpRequest.Models.SchoolYear;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.YearManage
{
    /// <summary>
    /// 编辑学年信息
    /// </summary>
    public class UCEditYearViewModel : ViewModelBase
    {
        #region 引用变量
        /// <summary>
        /// Control passed in by the Loaded command; Save uses it as owner for message boxes, for
        /// its dispatcher, and to call OnClosed after a successful update.
        /// </summary>
        UCEditYear ucEditYear;

        /// <summary>
        /// 进度条
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        #endregion;

        #region 绑定属性

        /// <summary>
        /// 学年信息
        /// </summary>
        public SchoolYearListModel YearInfo { get; set; }

        /// <summary>
        /// 学年名称
        /// </summary>
        private string yearName;
        /// <summary>
        /// Bound name sent as the year name; the Save predicate disables the command while it is
        /// null, empty or whitespace.
        /// </summary>
        public string YearName
        {
            get { return yearName; }
            set { yearName = value; RaisePropertyChanged("YearName"); }
        }

        /// <summary>
        /// 学年开始日期
        /// </summary>
        private DateTime yearStartDate;
        /// <summary>
        /// Start and end of the whole year; Save needs the end strictly after the start and at
        /// least 300 whole days between them.
        /// </summary>
        public DateTime YearStartDate
        {
            get { return yearStartDate; }
            set { yearStartDate = value; RaisePropertyChanged("YearStartDate"); }
        }

        /// <summary>
        /// 学年结束日期
        /// </summary>
        private DateTime yearEndDate;
        public DateTime YearEndDate
        {
            get { return yearEndDate; }
            set { yearEndDate = value; RaisePropertyChanged("YearEndDate"); }
        }

        /// <summary>
        /// 第一学期开始日期
        /// </summary>
        private DateTime firstSemesterStartDate;
        /// <summary>
        /// Semester dates are paired in order with the first and second entries of
        /// YearInfo.SemesterList; each semester must end strictly after it starts for Save to be
        /// enabled.
        /// </summary>
        public DateTime FirstSemesterStartDate
        {
            get { return firstSemesterStartDate; }
            set { firstSemesterStartDate = value; RaisePropertyChanged("FirstSemesterStartDate"); }
        }

        /// <summary>
        /// 第一学期结束日期
        /// </summary>
        private DateTime firstSemesterEndDate;
        public DateTime FirstSemesterEndDate
        {
            get { return firstSemesterEndDate; }
            set { firstSemesterEndDate = value; RaisePropertyChanged("FirstSemesterEndDate"); }
        }

        /// <summary>
        /// 第二学期开始日期
        /// </summary>
        private DateTime secondSemesterStartDate;
        public DateTime SecondSemesterStartDate
        {
            get { return secondSemesterStartDate; }
            set { secondSemesterStartDate = value; RaisePropertyChanged("SecondSemesterStartDate"); }
        }

        /// <summary>
        /// 第二学期结束日期
        /// </summary>
        private DateTime secondSemesterEndDate;
        public DateTime SecondSemesterEndDate
        {
            get { return secondSemesterEndDate; }
            set { secondSemesterEndDate = value; RaisePropertyChanged("SecondSemesterEndDate"); }
        }
        #endregion

        #region 绑定命令

        /// <summary>
        /// 用户控件Loaded命令
        /// </summary>
        public ICommand UCEditYearLoaded
        {
            get
            {
                // Runs with the control itself as parameter and must run before Save, which
                // dereferences both cached references.
                return new RelayCommand<object>(x =>
                {
                    ucEditYear = (UCEditYear)x;

                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucEditYear.FindName("ixrovoProgressBar");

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
                // The CommandWpf RelayCommand ties CanExecuteChanged to
                // CommandManager.RequerySuggested, so WPF re-evaluates the predicate below as the
                // user edits the form.
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                {
                    //暂时设为300天
                    if (yearEndDate.Subtract(yearStartDate).Days < 300)
                    {
                        // TimeSpan.Days counts whole days and drops the remainder, so a span of
                        // 299 days and 23 hours gives 299 and is rejected here, while exactly 300
                        // days passes.
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditYear), "学年开始日期和结束日期的间隔不能小于300");
                        return;
                    }

                    // Shown before the request; the response handler hides it after every branch.
                    ixrovoProgressBar.Visibility = Visibility.Visible;

                    // Year id and semester ids and names are taken from YearInfo, so it must be
                    // set and its SemesterList must hold at least two entries; only the name and
                    // dates come from the form.
                    SchoolYearInfoModel model = new SchoolYearInfoModel()
                    {
                        EndDate = yearEndDate,
                        StartDate = yearStartDate,
                        UserId = ConfigBase.UserId,
                        YearId = YearInfo.YearId,
                        YearName = yearName,
                        SemesterList = new List<SemesterModel>() 
                        { 
                            new SemesterModel()
                            { 
                                EndDate = firstSemesterEndDate,
                                SemesterId = YearInfo.SemesterList[0].SemesterId,
                                SemesterName = YearInfo.SemesterList[0].SemesterName,
                                StartDate = firstSemesterStartDate
                            },
                             new SemesterModel()
                            { 
                                EndDate = secondSemesterEndDate,
                                SemesterId = YearInfo.SemesterList[1].SemesterId,
                                SemesterName = YearInfo.SemesterList[1].SemesterName,
                                StartDate = secondSemesterStartDate
                            }
                        }
                    };

                    // All UI work in the callback is queued onto the control's dispatcher with
                    // BeginInvoke, which does not wait for it to run.
                    new UpdateSchoolYearInfoHandler().PostWithJWTAsync(model, (result) =>
                    {
                        this.ucEditYear.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (result != null)
                            {
                                // Only status 1 with Data converting to true counts as saved;
                                // status 1 with false Data shows the SaveFail resource text, and
                                // any other status shows the server's ErrorMessage.
                                if (result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // Raises the control's close notification; the list view
                                        // model handles it by closing the host window, reloading
                                        // the list and reporting success.
                                        ucEditYear.OnClosed();
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEditYear), Application.Current.Resources["SaveFail"].ToString());
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEditYear), result.ErrorMessage);
                                }
                            }
                            else
                            {
                                // A null result gets the same SaveFail text as a false Data value,
                                // and the dialog stays open for another try.
                                IxroVoMessageBox.Show(Window.GetWindow(ucEditYear), Application.Current.Resources["SaveFail"].ToString());

                            }

                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));

                    });

                }, () =>
                {
                    // Predicate for Save: a non-blank name and all three ranges ending strictly
                    // after they start; equal start and end dates disable the command.
                    if (string.IsNullOrWhiteSpace(YearName))
                    {
                        return false;
                    }

                    if (YearEndDate <= YearStartDate)
                    {
                        return false;
                    }

                    if (FirstSemesterEndDate <= FirstSemesterStartDate)
                    {
                        return false;
                    }

                    if (SecondSemesterEndDate <= SecondSemesterStartDate)
                    {
                        return false;
                    }

                    return true;
                });
            }
        }
        #endregion
    }
}
