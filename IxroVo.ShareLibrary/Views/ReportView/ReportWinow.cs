/*
 * Hosts a DevExpress print preview that shows one XtraReport at a time, built by whichever Show
 * method the caller invokes. Some Show methods build the report straight from the lists they are
 * given. Others first fetch rows from the server, either through an async post with a callback or
 * through blocking requests on a worker task, and then hand the result back to the UI thread.
 * Every path ends in Bind, which renders the report and puts it into the preview control, so a
 * later Show call replaces the earlier report. The progress bar is shown while a fetch is in
 * flight.
 */
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using IxroVo.ShareLibrary.Report;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.HttpRequest.Models.Workbook;
using Quabetor.HttpRequest.Models.TeacherInfo;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;

namespace IxroVo.ShareLibrary.Views.ReportView
{
	/// <summary>
	/// ReportWinow.xaml 的交互逻辑
	/// </summary>
	public partial class ReportWinow : Window
	{
		public ReportWinow()
		{
			InitializeComponent();

            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            // The theme is applied to the preview control only, not to the whole window.
            DevExpress.Xpf.Core.ThemeManager.SetTheme(document, DevExpress.Xpf.Core.Theme.MetropolisLight);

            btnClose.Click += new RoutedEventHandler(BtnClose_Click);

            // When this window closes, its owner, if one was set, is activated so focus returns to
            // the window that opened the report.
            this.Closed += (s, e) =>
            {
                if (this.Owner != null)
                {
                    this.Owner.Activate();
                }
            };
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

		#region 工作簿班级计划统计

		/// <summary>
		/// 显示工作簿班级计划统计报表
		/// </summary>
		/// <param name="title"></param>
		/// <param name="subTitle"></param>
		/// <param name="list"></param>
        public void ShowWorkbookClassStatisticsReport(string title, string subTitle, List<WorkbookClassStatisticsModel> list)
		{
			// The report is built from the caller's list as given, with no request, so the
			// progress bar is not shown.
			WorkbookClassStatisticsReport report = new WorkbookClassStatisticsReport(title, subTitle, list);

			this.Bind(report);
		}

		#endregion

		#region 班级列表

		/// <summary>
		/// 显示班级列表
		/// </summary>
		/// <param name="list"></param>
        public void ShowClassReport(string title, List<ClassListModel> list)
		{
			ClassReport report = new ClassReport(title, list);

			this.Bind(report);
		}

		#endregion

        #region 学生列表

        /// <summary>
        /// The list of strings is posted as the request body, and the student rows come back in the
        /// response data.
        /// </summary>
        public void ShowStudentReport(List<string> list)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            GetStudentListGroupListHandler handler = new GetStudentListGroupListHandler();
            // The callback is wrapped in Dispatcher.BeginInvoke because the report, the preview
            // and the progress bar are UI objects and must be touched on the dispatcher thread.
            handler.PostWithJWTAsync(list, (result) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only a response with ResponseStatus 1 leads to a report; its Data is turned
                    // to text and deserialized into the report rows.
                    if(result!=null && result.ResponseStatus == 1)
                    {
                        List<Quabetor.HttpRequest.Models.ClassInfo.StudentListReportModel> studentList = JsonHelper.ToObject<List<Quabetor.HttpRequest.Models.ClassInfo.StudentListReportModel>>(result.Data.ToString());
                        StudentListReport report = new StudentListReport(studentList);

                        this.Bind(report);

                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }
                }));
            });
        }

        #endregion

        #region 教师列表

        /// <summary>
        /// 显示教师列表
        /// </summary>
        /// <param name="list"></param>
        public void ShowTeacherReport(List<TeacherListModel> list)
        {
            TeacherListReport report = new TeacherListReport("教师列表", list);

            this.Bind(report);
        }

        /// <summary>
        /// Same flow as ShowStudentReport, except the posted strings yield teacher rows, which
        /// ClassTeacherListReport lays out under a fixed title.
        /// </summary>
        public void ShowClassTeacherReport(List<string> list)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            GetTeacherListReportHandler handler = new GetTeacherListReportHandler();
            handler.PostWithJWTAsync(list, (result) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        //班级教师统计
                        List<TeacherListReportModel> classTeacher = JsonHelper.ToObject<List<TeacherListReportModel>>(result.Data.ToString());

                        ClassTeacherListReport report = new ClassTeacherListReport("教师列表", classTeacher);

                        this.Bind(report);

                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }
                }));
            });
        }

        #endregion

        #region 食谱打印

        /// <summary>
        /// 食谱打印
        /// </summary>
        /// <param name="list"></param>
        public void ShowCookBookReport(string title, List<PrintCookBookModel> list)
        {
            // The report constructor takes the list first and the title second, the reverse of the
            // report classes above.
            CookBookReport report = new CookBookReport(list,title);
            this.Bind(report);
        }

        #endregion

        #region 课程表打印
        /// <summary>
        /// 课程表打印
        /// </summary>
        /// <param name="title"></param>
        /// <param name="list"></param>
        public void ShowCourseTableReport(string title, List<PrintCourseTableModel> list)
        {
            CourseTableReport report = new CourseTableReport(list, title);
            this.Bind(report);
        }
        #endregion

        #region 学生出勤率按年级统计报表

        /// <summary>
        /// One blocking GET on a worker task returns per-class attendance for the year and date
        /// range. The header line is computed on the worker, and only building the report goes
        /// through the dispatcher.
        /// </summary>
        public void ShowAttendStatisticsReport(string yearId, DateTime startDate, DateTime endDate)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            Task.Factory.StartNew(() =>
                {
                    GetClassAttendStatisticsHandler handler = new GetClassAttendStatisticsHandler(yearId, string.Empty, startDate, endDate);
                    var result = handler.GetWithJWT();

                    if (result != null && result.ResponseStatus == 1)
                    {
                        List<ClassAttendStatisticsModel> statisticsList = JsonHelper.ToObject<List<ClassAttendStatisticsModel>>(result.Data.ToString());

                        //年级平均
                        var avgGrade = from t in statisticsList
                                       group t by t.GradeName into temp
                                       select new
                                       {
                                           gradeName = temp.Key,
                                           attendRate = temp.Average(p => p.AttendRate)
                                       };

                        //标题
                        string title = string.Empty;

                        // avgGrade is a LINQ query that is evaluated here. Each grade's rate is
                        // the plain mean of its classes' AttendRate, not weighted by class size.
                        // For example, classes at 0.9 and 0.8 give 0.85, written as 85.00% by the
                        // P2 format.
                        foreach (var item in avgGrade)
                        {
                            title += string.Format("{0}出勤率：{1:P2}    ", item.gradeName, item.attendRate);
                        }

                        // The whole-school figure is the unweighted mean over all classes, not the
                        // mean of the grade means. One grade with a class at 0.6 and another with
                        // three classes at 0.9 give 0.825, whereas averaging the two grade means
                        // would give 0.75.
                        title += string.Format("全园出勤率：{0:P2}", statisticsList.Average(p => p.AttendRate));

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The date range joined with ~ becomes the subtitle, and the rate line
                            // built above is passed as the title.
                            ClassAttendStatisticsReport report = new ClassAttendStatisticsReport(statisticsList, string.Format("{0}~{1}", startDate.ToString("yyyy年MM月dd日"), endDate.ToString("yyyy年MM月dd日")), title);
                            this.Bind(report);

                            ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        }));
                    }
                });
        }

        #endregion

        #region 班级出勤详情统计
        /// <summary>
        /// Sends one blocking request per class, one after another on a worker task, then builds a
        /// single report holding one section per class.
        /// </summary>
        public void ShowClassEverydayAttendReport(List<ClassAttendStatisticsModel> list,DateTime startDate,DateTime endDate)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                List<ClassEverydayDetailModel> detailList = new List<ClassEverydayDetailModel>();
                foreach (var item in list)
                {
                    GetClassAttendDetailHandler handler = new GetClassAttendDetailHandler(item.ClassId, startDate, endDate);

                    HttpResponseModel result = handler.GetWithJWT();

                    ClassEverydayDetailModel detail = new ClassEverydayDetailModel();
                    detail.Title = string.Format("{0}出勤统计", item.ClassName);
                    detail.SubTitle = string.Format("{0}~{1}", startDate.ToString("yyyy年MM月dd日"), endDate.ToString("yyyy年MM月dd日"));
                    // The header text comes from the summary row passed in, not from the detail
                    // response, so a class whose request fails still gets its titles, with its day
                    // list left unset.
                    detail.ThirdTitle = string.Format("班级人数：{0}    平均出勤率：{1:P2}    平均出勤人数：{2}", item.StudentCount, item.AttendRate, item.AttendCount);

                    if (result != null && result.ResponseStatus == 1)
                    {
                        detail.ClassEverydayAttendList = JsonHelper.ToObject<List<ClassAttendDetailModel>>(result.Data.ToString());
                    }

                    detailList.Add(detail);
                }

                // Bind runs once, after every class has been fetched, so nothing appears until the
                // last request returns.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ClassEverydayAttendReport report = new ClassEverydayAttendReport(detailList);
                        this.Bind(report);

                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }));
            });
        }
        #endregion

        #region 班级所有学生考勤详情

        /// <summary>
        /// Works like ShowClassEverydayAttendReport but lists every student per class. When isMoney
        /// is set, each student's ReturnMoney is AbsenceDayCount times money; for example, 3 absent
        /// days at 20 gives 60.
        /// </summary>
        public void ShowClassEverybodyAttendReport(string yearId, List<ClassAttendStatisticsModel> list, DateTime startDate, DateTime endDate, bool isMoney, int money)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                List<ClassEverybodyDetailModel> detailList = new List<ClassEverybodyDetailModel>();
                foreach (var item in list)
                {
                    GetClassStudentAttendStatisticsHandler handler = new GetClassStudentAttendStatisticsHandler(yearId, item.ClassId, startDate, endDate);

                    HttpResponseModel result = handler.GetWithJWT();

                    ClassEverybodyDetailModel detail = new ClassEverybodyDetailModel();
                    detail.Title = string.Format("{0}出勤详情", item.ClassName);
                    detail.SubTitle = string.Format("{0}~{1}", startDate.ToString("yyyy年MM月dd日"), endDate.ToString("yyyy年MM月dd日"));
                    detail.ThirdTitle = string.Format("班级人数：{0}    平均出勤率：{1:P2}    平均出勤人数：{2}", item.StudentCount, item.AttendRate, item.AttendCount);

                    if (result != null && result.ResponseStatus == 1)
                    {
                        detail.ClassEverybodyAttendList = JsonHelper.ToObject<List<StudentAttendStatisticsModel>>(result.Data.ToString());

                        // ReturnMoney is filled only when the response deserialized to a non-null
                        // list and isMoney is true.
                        if (detail.ClassEverybodyAttendList != null &&isMoney)
                        {
                            foreach (var s in detail.ClassEverybodyAttendList)
                            {
                                s.ReturnMoney = (double)(s.AbsenceDayCount * money);
                            }
                        }
                    }

                    detailList.Add(detail);
                }

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ClassAttendDetailReport report = new ClassAttendDetailReport(detailList,isMoney);
                    this.Bind(report);

                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }

        #endregion

        #region 学生每日考勤详情

        /// <summary>
        /// Sends one request per student, one after another; the third title line uses the counts
        /// and rate already on each summary row.
        /// </summary>
        public void ShowStudentEverydayAttendReport(List<StudentAttendStatisticsModel> list, DateTime startDate, DateTime endDate)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                List<StudentEverydayDetailModel> detailList = new List<StudentEverydayDetailModel>();
                foreach (var item in list)
                {
                    GetStudentAttendDetailHandler handler = new GetStudentAttendDetailHandler(item.StudentId, startDate, endDate);

                    HttpResponseModel result = handler.GetWithJWT();

                    StudentEverydayDetailModel detail = new StudentEverydayDetailModel();
                    detail.Title = string.Format("{0}{1}出勤统计", item.ClassName, item.StudentName);
                    detail.SubTitle = string.Format("{0}~{1}", startDate.ToString("yyyy年MM月dd日"), endDate.ToString("yyyy年MM月dd日"));
                    detail.ThirdTitle = string.Format("应到天数：{0}    实到天数：{1}    出勤率：{2:P2}", item.TotalDayCount, item.AttendDayCount, item.AttendRate);

                    if (result != null && result.ResponseStatus == 1)
                    {
                        detail.StudentEverydayAttendList = JsonHelper.ToObject<List<StudentAttendDetailModel>>(result.Data.ToString());
                    }

                    detailList.Add(detail);
                }

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StudentEverydayAttendReport report = new StudentEverydayAttendReport(detailList);
                    this.Bind(report);

                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }

        #endregion

        #region 教师学校考勤统计

        /// <summary>
        /// No fetch is made here; BeginInvoke queues the report build on the dispatcher instead of
        /// running it inside this call.
        /// </summary>
        public void ShowTeacherAttendanceReport(PrintTeacherAttendanceModel model)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TeacherAttendanceReport report = new TeacherAttendanceReport(model);
                this.Bind(report);

                ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        #endregion

        #region 教师考勤详情

        /// <summary>
        /// The filter is posted once for all selected teachers, and a failed response builds no
        /// report at all.
        /// </summary>
        public void ShowTeacherAttendDetailReport(string schoolId, List<string> teacherIds, DateTime startDate, DateTime endDate)
        {
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                FilterOptionModel filterModel = new FilterOptionModel()
                {
                    SchoolId = schoolId,
                    TeacherIds = teacherIds,
                    StartDate = startDate,
                    EndDate = endDate
                };

                SelectedTeacherAttendDetailHandler handler = new SelectedTeacherAttendDetailHandler();
                var result = handler.PostWithJWT(filterModel);

                if (result != null && result.ResponseStatus == 1)
                {
                    List<TeacherAttendDetailModel> list = JsonHelper.ToObject<List<TeacherAttendDetailModel>>(result.Data.ToString());

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TeacherAttendDetailReport report = new TeacherAttendDetailReport(list);
                        this.Bind(report);

                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }));
                }
            });
        }

        #endregion

        /// <summary>
        /// Every Show method uses this, and it must run on the UI thread because it assigns
        /// document.Model. CreateDocument(true) asks the report to build its pages in the
        /// background, so the preview can show while later pages are still being produced.
        /// Assigning a new Model replaces whatever report was shown before.
        /// </summary>
        private void Bind(XtraReport report)
        {
            XtraReportPreviewModel model = new XtraReportPreviewModel();
            model.Report = report;
            model.Report.CreateDocument(true);

            document.Model = model;
        }
    }
}
