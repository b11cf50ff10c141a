// 学校 Web API 的替身（stand-in）：/api/Workbook 作品集（教师在手机端布置、家长上传作品）的列表、详情、
// 学生作品与班级、幼儿、优秀作品统计。作品集与作品由手机端添加，这里放在 WorkbookData.Of(db) 中。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SchoolApi.Routes
{
    /// <summary>
    /// 作品集：布置给一个班
    /// </summary>
    public class Workbook
    {
        public string Id, Name, ClassId, TypeName, TeacherId, CoverImg, Intro;
        public DateTime AddDate;
    }

    /// <summary>
    /// 幼儿交的一件作品（FileType 1 图片 2 视频 3 音频）；点评为空即未点评
    /// </summary>
    public class WorkbookFile
    {
        public string Id, BookId, StudentId, FilePath, Thumbnail, Intro;
        public int FileType;
        public bool IsExcellent;
        public DateTime AddDate;
        public string CommentId, CommentContent, CommentVoicePath, CommentTeacherId;
        public int CommentVoiceSecond;
    }

    public class WorkbookData
    {
        static readonly ConditionalWeakTable<Store, WorkbookData> all = new ConditionalWeakTable<Store, WorkbookData>();

        public readonly List<Workbook> Books = new List<Workbook>();
        public readonly List<WorkbookFile> Files = new List<WorkbookFile>();

        public static WorkbookData Of(Store db)
        {
            return all.GetValue(db, s => new WorkbookData());
        }
    }

    public class WorkbookRoutes : IRoutes
    {
        Store db;
        BaseInfo info;
        WorkbookData data;

        public void Register(ApiServer api)
        {
            db = api.Store;
            info = BaseInfo.Of(db);
            data = WorkbookData.Of(db);
            api.Add("/api/Workbook/GetWorkbookTotalNum", r => ApiReply.Ok(BooksOf(r).Count()));
            api.Add("/api/Workbook/GetWorkbookList", r => ApiReply.Ok(r.Page(BooksOf(r)).Select(b =>
            {
                var files = FilesOf(b);
                return new
                {
                    BookId = b.Id, BookName = b.Name, ClassName = info.ClassOf(b.ClassId).Name, b.TypeName,
                    AttendNum = files.Select(f => f.StudentId).Distinct().Count(), ExcellentNum = files.Count(f => f.IsExcellent),
                    AttendRate = AttendRate(new[] { b }), CommentRate = CommentRate(files), TeacherName = TeacherName(b.TeacherId), b.AddDate
                };
            }).ToList()));
            api.Add("/api/Workbook/GetWorkbookInfo", r => BookInfo(r["bookId"], false));
            api.Add("/api/Workbook/GetExcellentWorkbookInfo", r => BookInfo(r["bookId"], true));
            api.Add("/api/Workbook/GetStudentFileList", r => ApiReply.Ok(StudentFiles(r).Select(ToFileModel).ToList()));
            api.Add("/api/Workbook/GetStudentExcellentFileList", r => ApiReply.Ok(StudentFiles(r).Where(f => f.IsExcellent).Select(ToFileModel).ToList()));
            api.Add("/api/Workbook/GetWorkbookClassStatisticsList", ClassStatistics);
            api.Add("/api/Workbook/GetWorkbookStudentStatisticsList", StudentStatistics);
            api.Add("/api/Workbook/GetExcellentWorkbookFileNum", r => ApiReply.Ok(ExcellentFilesOf(r).Count()));
            api.Add("/api/Workbook/GetExcellentWorkbookFileList", r => ApiReply.Ok(r.Page(ExcellentFilesOf(r))
                .Select(ToFileModel).ToList()));
        }

        /// <summary>
        /// 学年、年级、班级（为空时为全部）的班级
        /// </summary>
        List<string> ClassIdsOf(ApiRequest r)
        {
            return info.ClassesOf(r["yearId"], r["gradeId"]).Where(c => string.IsNullOrEmpty(r["classId"]) || c.Id == r["classId"]).Select(c => c.Id).ToList();
        }

        /// <summary>
        /// 筛选出的作品集（名称含搜索字符），新的在前
        /// </summary>
        IEnumerable<Workbook> BooksOf(ApiRequest r)
        {
            var classIds = ClassIdsOf(r);
            string key = r["searchContent"] ?? string.Empty;
            return data.Books.Where(b => classIds.Contains(b.ClassId) && b.Name.Contains(key)).OrderByDescending(b => b.AddDate);
        }

        List<WorkbookFile> FilesOf(Workbook b)
        {
            return data.Files.Where(f => f.BookId == b.Id).ToList();
        }

        /// <summary>
        /// 交了作品的人次占应交人次（每个作品集为在其班级待过的幼儿数）的百分比
        /// </summary>
        int AttendRate(IEnumerable<Workbook> books)
        {
            int should = books.Sum(b => info.StudentClasses.Where(x => x.ClassId == b.ClassId).Select(x => x.StudentId).Distinct().Count());
            int done = books.Sum(b => FilesOf(b).Select(f => f.StudentId).Distinct().Count());
            return should == 0 ? 0 : done * 100 / should;
        }

        /// <summary>
        /// 已点评的作品占作品的百分比
        /// </summary>
        static int CommentRate(List<WorkbookFile> files)
        {
            return files.Count == 0 ? 0 : files.Count(f => f.CommentId != null) * 100 / files.Count;
        }

        string TeacherName(string teacherId)
        {
            var teacher = db.FindAccount(teacherId);
            return teacher == null ? string.Empty : teacher.TeacherName;
        }

        /// <summary>
        /// WorkbookInfoModel（excellent 时只有优秀作品）
        /// </summary>
        ApiReply BookInfo(string bookId, bool excellent)
        {
            var b = data.Books.FirstOrDefault(x => x.Id == bookId);
            if (b == null) return ApiReply.Fail(Status.ParamError, "作品集不存在");
            var files = FilesOf(b);
            return ApiReply.Ok(new
            {
                BookId = b.Id, BookName = b.Name, BookType = b.TypeName, CoverImg = db.Url(b.CoverImg), BookDate = b.AddDate, BookIntro = b.Intro,
                TeacherName = TeacherName(b.TeacherId), AttendNum = files.Select(f => f.StudentId).Distinct().Count(),
                FileList = files.Where(f => !excellent || f.IsExcellent).OrderBy(f => f.AddDate).Select(ToFileModel).ToList()
            });
        }

        /// <summary>
        /// 幼儿在学年里交的作品
        /// </summary>
        IEnumerable<WorkbookFile> StudentFiles(ApiRequest r)
        {
            var classIds = info.ClassesOf(r["yearId"], null).Select(c => c.Id).ToList();
            return data.Files.Where(f => f.StudentId == r["studentId"] && classIds.Contains(BookOf(f).ClassId)).OrderBy(f => f.AddDate);
        }

        /// <summary>
        /// 筛选出的班级里的优秀作品（作品集名或幼儿名含搜索字符），新的在前
        /// </summary>
        IEnumerable<WorkbookFile> ExcellentFilesOf(ApiRequest r)
        {
            var classIds = ClassIdsOf(r);
            string key = r["searchContent"] ?? string.Empty;
            return data.Files.Where(f => f.IsExcellent && classIds.Contains(BookOf(f).ClassId) && (BookOf(f).Name.Contains(key) || StudentOf(f.StudentId).Name.Contains(key)))
                .OrderByDescending(f => f.AddDate);
        }

        Workbook BookOf(WorkbookFile f)
        {
            return data.Books.First(b => b.Id == f.BookId);
        }

        Student StudentOf(string id)
        {
            return info.Students.First(s => s.Id == id);
        }

        /// <summary>
        /// WorkbookFileModel，文件为完整地址
        /// </summary>
        object ToFileModel(WorkbookFile f)
        {
            var b = BookOf(f);
            var s = StudentOf(f.StudentId);
            return new
            {
                FileId = f.Id, f.FileType, FilePath = db.Url(f.FilePath), Thumbnail = db.Url(string.IsNullOrEmpty(f.Thumbnail) ? f.FilePath : f.Thumbnail), FileIntro = f.Intro,
                StudentId = s.Id, StudentName = s.Name, StudentHeader = db.Url(s.HeadPhoto), f.AddDate,
                CommentInfo = f.CommentId == null ? null : new
                {
                    Id = f.CommentId, Content = f.CommentContent, VoicePath = db.Url(f.CommentVoicePath), VoiceSecond = f.CommentVoiceSecond, TeacherName = TeacherName(f.CommentTeacherId)
                },
                BookId = b.Id, BookName = b.Name, BookCoverImg = db.Url(b.CoverImg), ClassName = info.ClassOf(b.ClassId).Name
            };
        }

        /// <summary>
        /// WorkbookClassStatisticsModel：班级在日期内布置的作品集（布置的日子在 startDate 与 endDate 两天之间，含这两天）
        /// </summary>
        ApiReply ClassStatistics(ApiRequest r)
        {
            DateTime start = DateTime.Parse(r["startDate"]).Date, end = DateTime.Parse(r["endDate"]).Date;
            return ApiReply.Ok(info.ClassesOf(r["yearId"], r["gradeId"]).Select(c =>
            {
                var books = data.Books.Where(b => b.ClassId == c.Id && b.AddDate.Date >= start && b.AddDate.Date <= end).ToList();
                var files = books.SelectMany(FilesOf).ToList();
                return new
                {
                    ClassId = c.Id, ClassName = c.Name, GradeName = info.GradeOf(c).Name, BookNum = books.Count, AttendRate = AttendRate(books),
                    CommentRate = CommentRate(files), ClassOrderNum = c.OrderNum, ExcellentNum = files.Count(f => f.IsExcellent)
                };
            }).ToList());
        }

        /// <summary>
        /// WorkbookStudentStatisticsModel：在筛选出的班级待过的幼儿（名字含搜索字符）在这些班级的作品集里交的作品数
        /// </summary>
        ApiReply StudentStatistics(ApiRequest r)
        {
            var classIds = ClassIdsOf(r);
            string key = r["searchContent"] ?? string.Empty;
            return ApiReply.Ok(info.StudentClasses.Where(x => classIds.Contains(x.ClassId)).GroupBy(x => x.StudentId).Select(g => g.Last())
                .OrderBy(x => classIds.IndexOf(x.ClassId)).ThenBy(x => x.StudentNo).Select(x => new { x, s = StudentOf(x.StudentId) }).Where(p => p.s.Name.Contains(key)).Select(p =>
                {
                    var files = data.Files.Where(f => f.StudentId == p.s.Id && classIds.Contains(BookOf(f).ClassId)).ToList();
                    return new
                    {
                        StudentId = p.s.Id, StudentName = p.s.Name, ClassName = info.ClassOf(p.x.ClassId).Name, FileNum = files.Count,
                        ExcellentNum = files.Count(f => f.IsExcellent), OrderNum = p.x.StudentNo
                    };
                }).ToList());
        }
    }
}
