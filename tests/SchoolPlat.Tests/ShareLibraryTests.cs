/*
 * Checks the share library's client-side pieces against the API server shared through the "Api"
 * collection: a chunked video upload with its thumbnail, a resumed file download, and the tables
 * each report class builds. Upload tests send bytes and compare them with what the server returns.
 * Report tests render nothing. They read the report's DisplayName and the first DataTable of its
 * DataSource, and turn the column names and the first row into "|"-joined text. This lets one
 * theory cover the twelve report types listed in Reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Threading;
using DevExpress.XtraReports.UI;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using IxroVo.ShareLibrary.Report;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.HttpRequest.Models.TeacherInfo;
using Quabetor.HttpRequest.Models.Upload;
using Quabetor.HttpRequest.Models.Workbook;
using Xunit;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// IxroVo.ShareLibrary: the video upload of UCUploadVideo and the reports ReportWinow builds (XtraReport is a plain
    /// class in the DevExpress stand-in). The comments its AddCommentWindow's callers send are tested with their screens.
    /// </summary>
    [Collection("Api")]
    public class ShareLibraryTests
    {
        /// <summary>
        /// xUnit gives the same fixture instance to every class in the "Api" collection and does
        /// not run those classes in parallel, so the server and its data persist from test to test.
        /// </summary>
        private readonly ApiFixture api;

        public ShareLibraryTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void VideoUpload_ChunksThenThumbnail_BothComeBack()
        {
            // A fixed seed gives the same payload on every run. Random content means any chunk
            // that is lost, repeated or out of order changes the bytes compared below.
            var video = new byte[250000];
            new Random(2).NextBytes(video);

            // UCUploadVideo.UploadVideo, then UploadThumbnail.
            string videoPath = ApiFixture.Upload(ConfigBase.SoftConfigInfo.PathNotice, video, ".mp4");
            // The stored file's name without ".mp4" is the id the thumbnail must be saved under.
            // The thumbnail path is therefore PathNotice + "img/" + id + ".jpg".
            string fileId = Path.GetFileNameWithoutExtension(videoPath);
            string thumbPath = ConfigBase.SoftConfigInfo.PathNotice + "img/" + fileId + ".jpg";
            var thumb = new byte[] { 1, 2, 3 };
            // A ResponseStatus of 1 is the success value the handlers in these tests report;
            // BindCard in StudentAttendTests checks the same value.
            Assert.Equal(1, new UploadFileHandler(thumbPath, 0).PostFile(thumb, fileId + ".jpg").ResponseStatus);

            var web = new WebClient();
            // Both returned paths are relative and are resolved against BaseUrl. Each download
            // must equal exactly the bytes that were posted.
            Assert.Equal(video, web.DownloadData(ConfigBase.SoftConfigInfo.BaseUrl + videoPath));
            Assert.Equal(thumb, web.DownloadData(ConfigBase.SoftConfigInfo.BaseUrl + thumbPath));
        }

        [Fact]
        public void ReDownload_OfAPartlyDownloadedFile_SavesTheWholeFile()
        {
            var video = new byte[5000];
            new Random(3).NextBytes(video);
            // The temp file starts with 2000 zero bytes, as if an earlier download had stopped
            // there. The video's first bytes are random, so the final equality holds only if the
            // saved file ends up holding the server's bytes rather than these zeros.
            string savePath = Path.GetTempFileName();
            File.WriteAllBytes(savePath, new byte[2000]);

            // a download restored from its cache record with 2000 of its bytes saved, then UCFileDownloadViewModel.ReDownloadCommand
            var download = new FileDownload
            {
                ServerFilePath = ConfigBase.SoftConfigInfo.BaseUrl + ApiFixture.Upload(ConfigBase.SoftConfigInfo.PathNotice, video, ".mp4"),
                SaveFilePath = savePath,
                FileTotalSize = video.Length,
                DownloadedSize = 2000
            };
            // Set from the DownloadComplated handler. WaitOne below waits up to 10 seconds for it,
            // so a download that never completes fails the test instead of hanging.
            var done = new ManualResetEvent(false);
            download.DownloadComplated += (sender, e) => done.Set();
            // These flags give the state a restored cache record has before ReStartDownload is
            // called.
            download.IsError = false;
            download.IsDownloading = true;
            download.IsCompleted = false;
            download.ReStartDownload();

            Assert.True(done.WaitOne(10000));
            // completion is raised before the download closes the file, so the file is read once it holds every byte
            Assert.True(SpinWait.SpinUntil(() => new FileInfo(savePath).Length == video.Length, 10000));
            Assert.Equal(video, File.ReadAllBytes(savePath));
        }

        #region 报表

        /// <summary>
        /// Packs one theory case in the order Report_LaysOutTitleHeadingColumnsAndRows takes its
        /// parameters: the report, then the expected DisplayName, TableName, column names and first
        /// row. The last two are joined with "|".
        /// </summary>
        private static object[] Case(XtraReport report, string title, string heading, string header, string firstRow)
        {
            return new object[] { report, title, heading, header, firstRow };
        }

        public static IEnumerable<object[]> Reports()
        {
            // Fractional rates such as 0.9 are expected as "P2" text in the current culture, so
            // the expected text is built the same way. Rates already given as whole numbers, such
            // as AttendRate = 90 in the next case, are expected as "90%".
            string rate = 0.9.ToString("P2");
            yield return Case(new WorkbookClassStatisticsReport("2024学年 各班级作品集统计", "2024年01月05日-2024年02月05日", new List<WorkbookClassStatisticsModel> { new WorkbookClassStatisticsModel { GradeName = "大班", ClassName = "大一班", BookNum = 3, AttendRate = 90, CommentRate = 50, ExcellentNum = 1 } }),
                "2024学年 各班级作品集统计", "2024年01月05日-2024年02月05日", "年级|班级|作品数|参与率|点评率|优秀作品数", "大班|大一班|3|90%|50%|1");
            // ClassReport builds its title as the given year name plus "班级列表" and has an empty
            // heading. So "2024学年" gives "2024学年班级列表".
            yield return Case(new ClassReport("2024学年", new List<ClassListModel> { new ClassListModel { GradeName = "大班", ClassName = "大一班", TeacherNum = 2, StudentNum = 30 } }),
                "2024学年班级列表", string.Empty, "年级|班级|教师数|学生数", "大班|大一班|2|30");
            // Student lists have one section per class, headed by the class name. The empty Note
            // leaves a trailing "|" in the joined row.
            yield return Case(new StudentListReport(new List<StudentListReportModel> { new StudentListReportModel { ClassName = "大二班", StudentList = new List<StudentReportModel> { new StudentReportModel { StudentNo = "1", StudentName = "小红", Sex = "女", Birthday = "2019-05-01", Phone = "13900000000", RelationName = "妈妈", Note = "" } } } }),
                "学生列表", "大二班", "学号|姓名|性别|出生日期|联系电话|关系|备注", "1|小红|女|2019-05-01|13900000000|妈妈|");
            yield return Case(new TeacherListReport("教师列表", new List<TeacherListModel> { new TeacherListModel { TeacherName = "王老师", Sex = "女", Phone = "13900000000", DepartmentName = "教学部", ClassName = "大一班", RoleName = "教师" } }),
                "教师列表", string.Empty, "姓名|性别|电话|部门|班级|角色", "王老师|女|13900000000|教学部|大一班|教师");
            yield return Case(new ClassTeacherListReport("教师列表", new List<TeacherListReportModel> { new TeacherListReportModel { ClassName = "大一班", TeacherName = "王老师", Sex = "女", Phone = "13900000000", Department = "教学部", ClassPosition = "班主任", Note = "" } }),
                "教师列表", string.Empty, "班级|姓名|性别|电话|部门|职务|备注", "大一班|王老师|女|13900000000|教学部|班主任|");
            yield return Case(new CookBookReport(new List<PrintCookBookModel> { new PrintCookBookModel { CookBookDate = "03-04", CookBookWeek = "星期一", Breakfast = "粥", LightBreakfast = "苹果", Lunch = "米饭", Snack = "饼干", Dinner = "面条" } }, "大班食谱"),
                "大班食谱", string.Empty, "日期|星期|早餐|早点|午餐|午点|晚餐", "03-04|星期一|粥|苹果|米饭|饼干|面条");
            yield return Case(new CourseTableReport(new List<PrintCourseTableModel> { new PrintCourseTableModel { Period = "上午", Monday = "语言", Tuesday = "科学", Wednesday = "艺术", Thursday = "健康", Friday = "社会" } }, "大一班课程表"),
                "大一班课程表", string.Empty, "时间|星期一|星期二|星期三|星期四|星期五", "上午|语言|科学|艺术|健康|社会");
            yield return Case(new ClassAttendStatisticsReport(new List<ClassAttendStatisticsModel> { new ClassAttendStatisticsModel { GradeName = "大班", ClassName = "大一班", StudentCount = 30, AttendCount = 27, AttendRate = 0.9 } }, "2024年03月01日~2024年03月31日", "全园出勤率"),
                "全园出勤率", "2024年03月01日~2024年03月31日", "年级|班级|班级人数|平均出勤人数|出勤率", "大班|大一班|30|27|" + rate);
            // Everyday reports have a fixed DisplayName. Title, SubTitle and ThirdTitle are joined
            // with "\n" to form the section heading, and FullDate is expected as yyyy-MM-dd text.
            yield return Case(new ClassEverydayAttendReport(new List<ClassEverydayDetailModel> { new ClassEverydayDetailModel { Title = "大一班出勤统计", SubTitle = "3月", ThirdTitle = "班级人数：30", ClassEverydayAttendList = new List<ClassAttendDetailModel> { new ClassAttendDetailModel { FullDate = new DateTime(2024, 3, 4), StudentCount = 30, AttendCount = 27, AttendRate = 0.9 } } } }),
                "班级出勤统计", "大一班出勤统计\n3月\n班级人数：30", "日期|班级人数|出勤人数|出勤率", "2024-03-04|30|27|" + rate);
            yield return Case(new StudentEverydayAttendReport(new List<StudentEverydayDetailModel> { new StudentEverydayDetailModel { Title = "大一班小明出勤统计", SubTitle = "3月", ThirdTitle = "出勤率：90%", StudentEverydayAttendList = new List<StudentAttendDetailModel> { new StudentAttendDetailModel { FullDate = new DateTime(2024, 3, 4), Status = Quabetor.HttpRequest.Models.StudentAttend.E_Attend_Status.出勤, SignTimes = "08:01" } } } }),
                "学生出勤统计", "大一班小明出勤统计\n3月\n出勤率：90%", "日期|出勤状态|刷卡时间", "2024-03-04|出勤|08:01");
            // Counters the model leaves unset (early leave, the leave kinds, business trips,
            // overtime) are expected as 0 in their columns, not as blanks.
            yield return Case(new TeacherAttendanceReport(new PrintTeacherAttendanceModel { Title = "2024-03-01至2024-03-31 考勤统计", SubTitle = "迟到: 1人", AttendStatisticsList = new List<AttendStatisticsModel> { new AttendStatisticsModel { TeacherName = "王老师", ClassName = "大一班", AttendGroupName = "全园", AttendTotalDayNum = 22, AttendDayNum = 20, LaterNum = 1, AttendRate = 0.9 } } }),
                "2024-03-01至2024-03-31 考勤统计", "迟到: 1人", "姓名|班级|考勤组|应出勤天数|实出勤天数|迟到|早退|事假|公假|出差|加班|出勤率", "王老师|大一班|全园|22|20|1|0|0|0|0|0|" + rate);
            // An empty SignTimes is still a column, which gives the trailing "|" in the expected
            // row.
            yield return Case(new TeacherAttendDetailReport(new List<TeacherAttendDetailModel> { new TeacherAttendDetailModel { TeacherName = "王老师", AttendGroupName = "全园", DateRange = "2024-03-01至2024-03-31", EveryDayAttendList = new List<EveryDayAttendModel> { new EveryDayAttendModel { WorkDate = new DateTime(2024, 3, 4), WorkTimeName = "白班", AttendStatus = Quabetor.HttpRequest.Models.TeacherAttend.E_Attend_Status.请假, SignTimes = "" } } } }),
                "教师考勤详情", "王老师\n全园\n2024-03-01至2024-03-31", "日期|班次|考勤状态|打卡时间", "2024-03-04|白班|请假|");
        }

        /// <summary>
        /// Every report here is expected to expose its sections as a List&lt;DataTable&gt; in
        /// DataSource; any other DataSource throws InvalidCastException. Index 0 is the first
        /// class, student or teacher section.
        /// </summary>
        private static DataTable FirstSection(XtraReport report)
        {
            return ((List<DataTable>)report.DataSource)[0];
        }

        /// <summary>
        /// Column names in table order, joined with "|". For ClassReport this gives
        /// "年级|班级|教师数|学生数".
        /// </summary>
        private static string Header(DataTable table)
        {
            var names = new List<string>();
            foreach (DataColumn column in table.Columns)
            {
                names.Add(column.ColumnName);
            }
            return string.Join("|", names);
        }

        [Theory]
        [MemberData(nameof(Reports))]
        public void Report_LaysOutTitleHeadingColumnsAndRows(XtraReport report, string title, string heading, string header, string firstRow)
        {
            var table = FirstSection(report);

            // DisplayName carries the printed title and TableName the heading above the section's
            // rows.
            Assert.Equal(title, report.DisplayName);
            Assert.Equal(heading, table.TableName);
            Assert.Equal(header, Header(table));
            // string.Join turns each cell into text. The expected "2024-03-04" therefore shows
            // that date cells hold formatted text rather than a DateTime with its time.
            Assert.Equal(firstRow, string.Join("|", table.Rows[0].ItemArray));
        }

        [Fact]
        public void ClassAttendDetailReport_ShowsRefundOnlyWhenIsMoney()
        {
            // One student absent 3 days with a refund of 60 is enough to show the refund column
            // and its value.
            var detail = new List<ClassEverybodyDetailModel> { new ClassEverybodyDetailModel { Title = "大一班出勤详情", ClassEverybodyAttendList = new List<StudentAttendStatisticsModel> { new StudentAttendStatisticsModel { StudentNo = "001", StudentName = "小明", AbsenceDayCount = 3, ReturnMoney = 60 } } } };

            var withMoney = FirstSection(new ClassAttendDetailReport(detail, true));
            var without = FirstSection(new ClassAttendDetailReport(detail, false));

            // With true as the second argument, the refund is the last column. Its cell must hold
            // the string "60", because a numeric 60 would not equal the expected string object.
            Assert.Equal("退费金额", withMoney.Columns[withMoney.Columns.Count - 1].ColumnName);
            Assert.Equal("60", withMoney.Rows[0][withMoney.Columns.Count - 1]);
            // With false the column is left out entirely, not just left empty.
            Assert.False(without.Columns.Contains("退费金额"));
        }

        [Fact]
        public void Report_OfAClassWhoseRequestFailed_KeepsItsTitlesWithoutRows()
        {
            // ReportWinow leaves the detail list unset when a class's request fails.
            var report = new ClassEverydayAttendReport(new List<ClassEverydayDetailModel> { new ClassEverydayDetailModel { Title = "大一班出勤统计", SubTitle = "3月", ThirdTitle = "班级人数：30" } });

            // The null detail list still yields a section with the three titles as its heading. It
            // has zero rows and does not throw.
            Assert.Equal("大一班出勤统计\n3月\n班级人数：30", FirstSection(report).TableName);
            Assert.Equal(0, FirstSection(report).Rows.Count);
        }

        #endregion
    }
}
