/*
 * Shows one student's attendance records for a date range and reloads them when the range or the
 * student changes. The Loaded command captures the view, finds its progress bar, hooks the student
 * combo box and starts the first load through LoadData. The date commands, the search command and
 * a changed combo selection go through LoadAttendListAsync instead. Both paths run LoadAttendList
 * on a worker task. LoadAttendList reads the selected student and the date fields, queries the
 * server and fills AttendList on the dispatcher thread. Afterwards, both paths hide the progress
 * bar on that thread.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views.ReportView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.Modules.StudentAttend.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.StudentAttend.ViewModels
{
    public class UCStudentAttendDetailViewModel : ViewModelBase
    {
        #region 定义变量

        /// <summary>
        /// Set from the Loaded command's parameter. Its Dispatcher carries every UI update made
        /// from worker threads, so no load can run before the Loaded command has.
        /// </summary>
        private UCStudentAttendDetail ucStudentAttendDetail;
        private IxroVoSprocketProgressBar ixrovoProgressBar;// 当前进度条
        /// <summary>
        /// Becomes true only in the continuation of the first load, once that load has finished or
        /// thrown.
        /// </summary>
        private bool isLoaded = false;//是否已经加载

        private DateTime startDate = DateTime.Today;
        private DateTime endDate = DateTime.Today;

        private ObservableCollection<StudentAttendDetailModel> attendList;// 考勤情况
        private List<StudentAttendStatisticsModel> studentList;//学生列表
        /// <summary>
        /// Bound to the student combo box. LoadAttendList reads its StudentId on a worker thread.
        /// </summary>
        private StudentAttendStatisticsModel selectedStudent; //当前选中的学生
        /// <summary>
        /// Holds the selection seen when the drop-down opened, so closing it can tell whether the
        /// student changed.
        /// </summary>
        private StudentAttendStatisticsModel student; //保存当前选中的学生

        #endregion

        #region 绑定属性

        /// <summary>
        /// Created on first access and never replaced, so a binding made before any load still sees
        /// later additions.
        /// </summary>
        public ObservableCollection<StudentAttendDetailModel> AttendList
        {
            get
            {
                if (this.attendList == null)
                {
                    this.attendList = new ObservableCollection<StudentAttendDetailModel>();
                }
                return this.attendList;
            }
        }

        public List<StudentAttendStatisticsModel> StudentList
        {
            get
            {
                return this.studentList;
            }
            set
            {
                this.studentList = value;
                this.RaisePropertyChanged("StudentList");
            }
        }

        public StudentAttendStatisticsModel SelectedStudent
        {
            get
            {
                return this.selectedStudent;
            }
            set
            {
                this.selectedStudent = value;
                this.RaisePropertyChanged("SelectedStudent");
            }
        }
        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
                this.RaisePropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }

        #endregion

        #region 绑定命令

        /// <summary>
        /// 加载上下文
        /// </summary>
        public ICommand UCStudentAttendDetailLoadedCommand
        {
            get
            {
                // The guard matters because WPF can raise Loaded more than once for the same
                // control. Without it, the drop-down handlers would be attached again and each
                // change would send duplicate requests.
                return new RelayCommand<object>(x =>
                    {
                        //防止重复加载
                        if (!isLoaded)
                        {
                            ucStudentAttendDetail = x as UCStudentAttendDetail;
                            ixrovoProgressBar = ucStudentAttendDetail.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;
                            //绑定事件,记录当前的选中值
                            ucStudentAttendDetail.cBoxStudent.DropDownOpened += cBoxStudent_DropDownOpened;
                            //打开时跟打开前的进行对比，如果不同，才加载数据
                            ucStudentAttendDetail.cBoxStudent.DropDownClosed += cBoxStudent_DropDownClosed;
                            // The first load neither shows the bar nor clears the list, unlike
                            // LoadAttendListAsync.
                            LoadData();
                        }
                    });
            }
        }

        public ICommand TodayCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Both dates are set through the properties, so the bound pickers update
                        // before the worker task reads the fields.
                        StartDate = DateTime.Today;
                        EndDate = DateTime.Today;
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        public ICommand NearWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Seven days back, so when today is the 10th the range runs from the 3rd
                        // to the 10th.
                        StartDate = DateTime.Today.AddDays(-7);
                        EndDate = DateTime.Today;
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        public ICommand NearMonthCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // AddMonths clamps to the earlier month's length, so when today is the
                        // 31st and the earlier month has 30 days, the range starts on its 30th.
                        StartDate = DateTime.Today.AddMonths(-1);
                        EndDate = DateTime.Today;
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        #endregion

        #region 绑定事件处理

        void cBoxStudent_DropDownOpened(object sender, EventArgs e)
        {
            student = this.selectedStudent;
        }

        void cBoxStudent_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads only when the selection differs from the one stored at opening. Closing
            // without a change sends no request.
            if (this.selectedStudent != student)
            {
                LoadAttendListAsync();
            }
        }

        #endregion

        #region 加载数据

        private void LoadData()
        {
            // The request runs on a thread-pool task so the UI thread stays free. The continuation
            // runs whether LoadAttendList finished or threw.
            Task.Factory.StartNew(() =>
                {
                    LoadAttendList();
                }).ContinueWith(t =>
                    {
                        // The continuation runs on a pool thread, so UI state goes back through
                        // the view's Dispatcher.
                        ucStudentAttendDetail.Dispatcher.Invoke(new Action(() =>
                            {
                                isLoaded = true;
                                this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                    });
        }

        //异步加载数据
        private void LoadAttendListAsync()
        {
            // Called from command and drop-down handlers on the UI thread, so the bar and the list
            // are changed directly here.
            this.ixrovoProgressBar.Visibility = Visibility.Visible;
            // Rows of the previous query are cleared first, so a failed load shows none.
            this.AttendList.Clear();

            Task.Factory.StartNew(() =>
            {
                LoadAttendList();
            }).ContinueWith(t =>
            {
                ucStudentAttendDetail.Dispatcher.Invoke(new Action(() =>
                {
                    this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        //加载数据
        private void LoadAttendList()
        {
            // This needs a selected student. With no SelectedStudent the handler throws on the
            // worker thread, the list stays empty, and the continuation still hides the bar.
            GetStudentAttendDetailHandler handler = new GetStudentAttendDetailHandler(this.selectedStudent.StudentId, this.startDate, this.endDate);
            HttpResponseModel result = handler.GetWithJWT();
            // When the response is null or its status is not 1, the list stays empty.
            if (result != null && result.ResponseStatus == 1)
            {
                // The JSON is parsed on the worker thread. Only the collection changes go to the
                // dispatcher, since WPF expects a bound ObservableCollection to change on the UI
                // thread.
                List<StudentAttendDetailModel> detailList = JsonHelper.ToObject<List<StudentAttendDetailModel>>(result.Data.ToString());
                //更新界面
                ucStudentAttendDetail.Dispatcher.Invoke(new Action(() =>
                    {
                        // Clearing here as well makes each successful load replace the rows rather
                        // than append to them. This holds on the LoadData path too, which clears
                        // nothing beforehand.
                        this.AttendList.Clear();
                        //循环添加数据
                        foreach (StudentAttendDetailModel detail in detailList)
                        {
                            AttendList.Add(detail);
                        }
                    }));
            }
        }

        #endregion
    }
}
