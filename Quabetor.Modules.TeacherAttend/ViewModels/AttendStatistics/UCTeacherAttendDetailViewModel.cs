/*
 * Shows one teacher's attendance detail for a date range. When the view loads, the command copies
 * the dates from the view and fetches the detail for the view's TeacherId off the UI thread. It
 * then publishes the result through TeacherAttendDetail on the UI thread and hides the progress
 * bar.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Quabetor.Modules.TeacherAttend.Views.AttendStatistics;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Handlers;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendStatistics
{
    public class UCTeacherAttendDetailViewModel : ViewModelBase
    {
        private UCTeacherAttendDetail ucTeacherAttendDetail;
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        private TeacherAttendDetailModel teacherAttendDetail;
        /// <summary>
        /// Defaults of one month back through now. The Loaded command overwrites both with the
        /// view's dates before any load starts.
        /// </summary>
        private DateTime startDate = DateTime.Now.AddMonths(-1);
        private DateTime endDate = DateTime.Now;

        public TeacherAttendDetailModel TeacherAttendDetail
        {
            get { return teacherAttendDetail; }
            set
            {
                teacherAttendDetail = value;
                RaisePropertyChanged("TeacherAttendDetail");
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        public ICommand UCTeacherAttendDetailLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // The view is captured first because the loader uses it for TeacherId and
                        // the Dispatcher. The dates are copied before the task starts because the
                        // loader reads StartDate and EndDate from this object.
                        ucTeacherAttendDetail = (UCTeacherAttendDetail)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucTeacherAttendDetail.FindName("ixrovoProgressBar");
                        StartDate = ucTeacherAttendDetail.StartDate;
                        EndDate = ucTeacherAttendDetail.EndDate;

                        // The progress bar is hidden in a continuation, so it disappears whether
                        // the request succeeded, failed or threw.
                        Task.Factory.StartNew(LoadTeacherAttendDetail).ContinueWith(t =>
                            {
                                ucTeacherAttendDetail.Dispatcher.Invoke(new Action(()=>
                                    {
                                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                                    }));
                            });
                    });
            }
        }

        private void LoadTeacherAttendDetail()
        {
            GetTeacherAttendDetailHandler handler = new GetTeacherAttendDetailHandler(ConfigBase.SchoolId, ucTeacherAttendDetail.TeacherId, this.StartDate, this.EndDate);
            HttpResponseModel result = handler.GetWithJWT();
            // On failure TeacherAttendDetail keeps its previous value, which is null on the first
            // load.
            if (result != null && result.ResponseStatus == 1)
            {
                TeacherAttendDetailModel model = JsonHelper.ToObject<TeacherAttendDetailModel>(result.Data.ToString());
                // The assignment goes through the Dispatcher because it raises PropertyChanged for
                // the bound view.
                ucTeacherAttendDetail.Dispatcher.Invoke(new Action(()=>
                    {
                        this.TeacherAttendDetail = model;
                    }));
            }
        }
    }
}
