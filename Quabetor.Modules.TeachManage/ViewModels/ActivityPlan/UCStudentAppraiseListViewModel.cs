/*
 * Shows the children's observation records for one record and class. The Loaded command captures
 * the view and its progress bar, and LoadData runs LoadStudentAppraiseList on a background task. A
 * continuation then hides the bar through the view's dispatcher. The list itself is filled on the
 * UI thread at Background priority.
 */
namespace Quabetor.Modules.TeachManage.ViewModels.ActivityPlan
{
    using IxroVo.ControlLibrary;
    using IxroVo.CoreLibrary.PublicLib;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Quabetor.HttpRequest.Handlers;
    using Quabetor.HttpRequest.Models;
    using Quabetor.HttpRequest.Models.TeachPlan;
    using Quabetor.Modules.TeachManage.Views.ActivityPlan;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// 儿童观察列表的ViewModel
    /// </summary>
    public class UCStudentAppraiseListViewModel : ViewModelBase
    {
        private UCStudentAppraiseList ucStudentAppraiseList;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        private ObservableCollection<StudentAppraiseModel> studentAppraiseList;

        /// <summary>
        /// 获取儿童观察记录
        /// </summary>
        public ObservableCollection<StudentAppraiseModel> StudentAppraiseList
        {
            get
            {
                // Created on first read and kept afterwards, so bindings hold a single instance.
                if (studentAppraiseList == null)
                {
                    this.studentAppraiseList = new ObservableCollection<StudentAppraiseModel>();
                }
                return this.studentAppraiseList;
            }
        }

        /// <summary>
        /// 请求页面初始化完成时调用
        /// </summary>
        public ICommand UCStudentAppraiseListLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be the UCStudentAppraiseList view; its RecordId and
                    // ClassId select the records to load.
                    this.ucStudentAppraiseList = (UCStudentAppraiseList)x;
                    this.ixrovoProgressBar = (IxroVoSprocketProgressBar)this.ucStudentAppraiseList.FindName("ixrovoProgressBar");

                    LoadData();
                });
            }
        }

        #region 方法
        private void LoadData()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;

            // The continuation runs whether the load finished or threw, so the bar is hidden in
            // either case.
            Task.Factory.StartNew(LoadStudentAppraiseList).ContinueWith(t =>
            {
                this.ucStudentAppraiseList.Dispatcher.Invoke(new Action(() =>
                {
                    this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private void LoadStudentAppraiseList()
        {
            var result = new GetAppraiseStudentListHandler(this.ucStudentAppraiseList.RecordId, this.ucStudentAppraiseList.ClassId).GetWithJWT();

            List<StudentAppraiseModel> list = null;
            if (result != null && result.ResponseStatus == 1)
            {
                list = JsonHelper.ToObject<List<StudentAppraiseModel>>(result.Data.ToString());
            }

            // The collection is cleared even when the request failed or returned nothing, so a
            // failed load shows an empty list; Invoke waits until the dispatcher runs this at
            // Background priority.
            this.ucStudentAppraiseList.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                this.StudentAppraiseList.Clear();
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        this.StudentAppraiseList.Add(item);
                    }
                }
            }));
        }
        #endregion 方法
    }
}
