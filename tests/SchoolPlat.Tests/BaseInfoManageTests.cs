/*
 * Drives the base-info screens' request handlers against the in-process server shared through the
 * Api collection fixture, then reads lists and details back to check what each write left behind.
 * The constructor logs in and copies the school and current-year ids into ConfigBase, and the
 * request models the helpers build take SchoolId, CurrentYearId and UserId from there, so the
 * constructor must run before any helper. The helpers create grades, classes, students and
 * teachers with Unique names, so tests that share one server's data do not collide. Each test then
 * looks up rows by those names or ids instead of relying on list sizes, except where it made a
 * fresh class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.HttpRequest.Models.SchoolYear;
using Quabetor.HttpRequest.Models.StudentInfo;
using Quabetor.HttpRequest.Models.TeacherInfo;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// BaseInfoManage: the school years, classes and grades, students and teachers screens, driven through the
    /// handlers their view models call, with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class BaseInfoManageTests
    {
        /// <summary>
        /// xUnit builds this class once per test, so each test logs in again (by default as the
        /// settings' first account, which sets ConfigBase.UserId and JWTToken) and refreshes the
        /// static ConfigBase school fields.
        /// </summary>
        public BaseInfoManageTests(ApiFixture api)
        {
            api.Login();
            // The ids come straight from the in-process Store's School, which is the School loaded
            // from settings.json, rather than from an API call.
            ConfigBase.SchoolId = api.Server.Store.School.Id;
            ConfigBase.SchoolName = api.Server.Store.School.Name;
            ConfigBase.CurrentYearId = api.Server.Store.School.CurrentYearId;
        }

        #region 准备数据（如界面所做）
        /// <summary>
        /// 当前学年里这一类型的年级（没有时如 AddGradeWindow 新增）
        /// </summary>
        static string GradeId(int level)
        {
            // Takes the first grade of the current year whose GradeLevel equals level and only
            // adds one when none is listed. NewClass always asks for level 1, so once that grade
            // exists every later call reuses it.
            var grade = Data<List<GradeListModel>>(new GetGradeListHandler(ConfigBase.CurrentYearId).GetWithJWT()).FirstOrDefault(g => g.GradeLevel == level);
            if (grade != null) return grade.GradeId;
            // The GradeId is generated here and returned directly, because the add's answer is
            // read only as a status. The name embeds the level: level 1 gives "年级1班".
            var model = new AddGradeModel { GradeId = Guid.NewGuid().ToString(), GradeName = "年级" + level + "班", YearId = ConfigBase.CurrentYearId, GradeLevel = level };
            // Data asserts ResponseStatus is 1 before parsing, so a failed request fails here,
            // before the status enum is compared.
            Assert.Equal(E_AddGrade_Status.添加成功, Data<E_AddGrade_Status>(new AddGradeHandler().PostWithJWT(model)));
            return model.GradeId;
        }

        /// <summary>
        /// AddClassWindow：建议的班级信息，改成不重复的名称后新增
        /// </summary>
        static AddClassModel NewClass()
        {
            // The server's suggested model for the level-1 grade is posted back with only its name
            // changed. Unique appends six hex characters of a new GUID, so classes made by
            // different tests do not share a name.
            var model = Data<AddClassModel>(new GetSuggestClassInfoHandler(GradeId(1)).GetWithJWT());
            model.ClassName = Unique("班");
            Assert.Equal(E_AddClass_Status.添加成功, Data<E_AddClass_Status>(new AddClassHandler().PostWithJWT(model)));
            // The posted model is returned because its ClassId and GradeId are what the tests
            // query lists by.
            return model;
        }

        /// <summary>
        /// UCAddStudent：一个关系人（主要联系人）
        /// </summary>
        static AddStudentModel NewStudent(string classId)
        {
            // The id is made first because the relation must carry the same StudentId as the
            // student it is posted with.
            string id = Guid.NewGuid().ToString();
            // Exactly one relation is added, and it is marked main (IsMain 1). Its phone is "139"
            // plus Next(10000000, 99999999), which is always eight digits, so the number has
            // eleven, e.g. 13912345678.
            var model = new AddStudentModel
            {
                Id = id, SchoolId = ConfigBase.SchoolId, ClassId = classId, StudentName = Unique("幼儿"), Sex = "男",
                Birthday = DateTime.Today.AddYears(-3), JoinDate = DateTime.Today,
                RelationList = new List<AddRelationModel> { new AddRelationModel { StudentId = id, RelationName = "妈妈", Phone = "139" + new Random().Next(10000000, 99999999), IsMain = 1 } }
            };
            // This add answers with a result model whose IsSuccess must be true, rather than the
            // bare boolean that Done reads.
            Assert.True(Data<AddStudentResultModel>(new AddStudentHandler().PostWithJWT(model)).IsSuccess);
            return model;
        }

        /// <summary>
        /// Status is passed as a string here. In these tests "1" lists only students still in the
        /// class, and "0" is where moved, graduated and left students are found.
        /// </summary>
        static List<StudentListModel> Students(string classId, string status)
        {
            return Data<List<StudentListModel>>(new GetStudentListHandler(ConfigBase.CurrentYearId, classId, string.Empty, status).GetWithJWT());
        }

        /// <summary>
        /// Builds the change-class request into the current year, dated today, with the logged-in
        /// user as UserId. Both the single and the batch move use it.
        /// </summary>
        static JoinNewClassModel Join(string studentId, string classId)
        {
            return new JoinNewClassModel { JoinDate = DateTime.Today, NewClassId = classId, NewYearId = ConfigBase.CurrentYearId, StudentId = studentId, UserId = ConfigBase.UserId };
        }

        /// <summary>
        /// One shape serves graduation, leaving school and batch graduation.
        /// </summary>
        static LeaveSchoolModel LeaveModel(string studentId)
        {
            return new LeaveSchoolModel { LeaveDate = DateTime.Today, SchoolId = ConfigBase.SchoolId, StudentId = studentId, UserId = ConfigBase.UserId };
        }

        /// <summary>
        /// UCAddTeacher：新教师，classId 为空时不分班
        /// </summary>
        static AddTeacherModel NewTeacher(string classId, string phone = null)
        {
            // ClassPositionId 1 is what the export test expects to read back as 班主任. Without a
            // given phone, the number is "137" plus eight random digits.
            var model = new AddTeacherModel
            {
                TeacherId = Guid.NewGuid().ToString(), TeacherName = Unique("教师"), Sex = "女", SchoolId = ConfigBase.SchoolId, ClassId = classId, ClassPositionId = 1,
                Phone = phone ?? "137" + new Random().Next(10000000, 99999999), SchoolDutyName = string.Empty
            };
            Assert.True(Done(new AddTeacherHandler().PostWithJWT(model)));
            return model;
        }

        /// <summary>
        /// Status is an int here, unlike Students. These tests use 1 for current teachers and 2 for
        /// those who left a class or the school, and an empty classId lists the whole school.
        /// </summary>
        static List<TeacherListModel> Teachers(string classId, int status)
        {
            return Data<List<TeacherListModel>>(new GetTeacherListHandler(ConfigBase.CurrentYearId, classId, status, string.Empty).GetWithJWT());
        }
        #endregion

        #region 学年管理
        /// <summary>
        /// The year is read, its end dates are pushed one day later and saved, and it is read
        /// again. This proves the edit is stored, whatever the original dates were.
        /// </summary>
        [Fact]
        public void YearList_ShowsCurrentYear_AndEditSavesIt()
        {
            // First throws if the current year is missing from the school's list, and the current
            // year must carry exactly two semesters.
            var year = Data<List<SchoolYearListModel>>(new GetSchoolYearListHandler(ConfigBase.SchoolId).GetWithJWT()).First(y => y.YearId == ConfigBase.CurrentYearId);
            Assert.Equal(2, year.SemesterList.Count);

            // UCEditYearViewModel.SaveCommand
            var model = new SchoolYearInfoModel
            {
                YearId = year.YearId, YearName = year.YearName, StartDate = year.StartDate, EndDate = year.EndDate.AddDays(1), UserId = ConfigBase.UserId,
                SemesterList = year.SemesterList.Select(s => new SemesterModel { SemesterId = s.SemesterId, SemesterName = s.SemesterName, StartDate = s.StartDate, EndDate = s.EndDate.AddDays(1) }).ToList()
            };
            // Start dates go back unchanged while the year's and every semester's end date move
            // one day later, so the saved values can only match if the update was stored.
            Assert.True(Done(new UpdateSchoolYearInfoHandler().PostWithJWT(model)));

            var saved = Data<List<SchoolYearListModel>>(new GetSchoolYearListHandler(ConfigBase.SchoolId).GetWithJWT()).First(y => y.YearId == year.YearId);
            // Expected values come from the sent model, not from fixed dates. Index 1 is the
            // second of the two semesters counted above.
            Assert.Equal(model.EndDate, saved.EndDate);
            Assert.Equal(model.SemesterList[1].EndDate, saved.SemesterList[1].EndDate);
        }
        #endregion

        #region 班级管理
        [Fact]
        public void Class_AddedIsListedInItsGrade_RenameAndDeleteChangeTheList()
        {
            var added = NewClass();
            // A Func is used so that each call fetches the grade's classes afresh after each step.
            Func<List<ClassListModel>> list = () => Data<List<ClassListModel>>(new GetClassListHandler(ConfigBase.CurrentYearId, added.GradeId).GetWithJWT());
            Assert.Contains(list(), c => c.ClassId == added.ClassId && c.ClassName == added.ClassName);

            string name = Unique("新名");
            // The rename is posted as a plain dictionary with camel-case keys, and it reports
            // success with the same 添加成功 value the add uses.
            var rename = new Dictionary<string, string> { { "classId", added.ClassId }, { "className", name }, { "yearId", ConfigBase.CurrentYearId } };
            Assert.Equal(E_AddClass_Status.添加成功, Data<E_AddClass_Status>(new UpdateClassNameHandler().PostWithJWT(rename)));
            Assert.Contains(list(), c => c.ClassName == name);

            // The delete takes a PubDelModel with the class id and the current user. Afterwards
            // the id must be gone from the grade's list.
            Assert.True(Done(new DelClassHandler().PostWithJWT(new PubDelModel { Id = added.ClassId, UserId = ConfigBase.UserId })));
            Assert.DoesNotContain(list(), c => c.ClassId == added.ClassId);
        }

        /// <summary>
        /// Both export handlers take the list of selected class ids in the POST body. One fresh
        /// class with one student must give exactly one student group, holding one student.
        /// </summary>
        [Fact]
        public void ExportStudentsAndTeachers_OfSelectedClasses()
        {
            var added = NewClass();
            var student = NewStudent(added.ClassId);
            var teacher = NewTeacher(added.ClassId);
            var ids = new List<string> { added.ClassId };

            var students = Data<List<StudentListReportModel>>(new GetStudentListGroupListHandler().PostWithJWT(ids)).Single();
            var teachers = Data<List<TeacherListReportModel>>(new GetTeacherListReportHandler().PostWithJWT(ids));

            Assert.Equal(added.ClassName, students.ClassName);
            // The exported phone is the main relation's number set in NewStudent.
            Assert.Equal(student.RelationList[0].Phone, students.StudentList.Single().Phone);
            // The teacher is picked by its unique name because the report could list more than one
            // teacher.
            Assert.Equal("班主任", teachers.Single(t => t.TeacherName == teacher.TeacherName).ClassPosition);
        }
        #endregion

        #region 幼儿管理
        [Fact]
        public void AddStudent_IsListedInItsClassWithMainParent()
        {
            var added = NewClass();
            var student = NewStudent(added.ClassId);

            // Single holds because the class is new and NewStudent adds exactly one student. The
            // test expects that student to be numbered "1" and its MainParent to mention the main
            // relation "妈妈".
            var row = Students(added.ClassId, "1").Single();

            Assert.Equal(student.StudentName, row.StudentName);
            Assert.Equal("1", row.StudentNo);
            Assert.Contains("妈妈", row.MainParent);
            Assert.Equal(E_Student_Status.正常, row.Status);
        }

        [Fact]
        public void StudentDetail_Relations_AddSetMainRelieveAndEdit()
        {
            // A student with no class is enough here, since only the detail view and its relations
            // are used.
            var student = NewStudent(string.Empty);
            var add = new AddRelationModel { StudentId = student.Id, RelationName = "爸爸", Phone = "13600000001", IsMain = 0 };
            Assert.True(Done(new AddRelationHandler().PostWithJWT(add)));
            Func<List<RelationUserListModel>> relations = () => Data<StudentInfoModel>(new GetStudentInfoHandler(student.Id).GetWithJWT()).RelationList;
            // RelationId and UserId are read from the detail view because the add request returns
            // only a flag.
            var mother = relations().Single(x => x.RelationName == "妈妈");
            var father = relations().Single(x => x.RelationName == "爸爸");

            // The father is made main before the mother is relieved. The final check expects the
            // father to have IsMain 1 and the mother to remain listed with IsDel 1.
            Assert.True(Done(new SetMainRelationHandler().PostWithJWT(father.RelationId)));
            Assert.True(Done(new RelieveRelationHandler().PostWithJWT(mother.RelationId)));
            var phone = new Dictionary<string, string> { { "userId", father.UserId }, { "phone", "13600000002" } };
            // The phone change is keyed by the relation's UserId, not by its RelationId.
            Assert.True(Done(new UpdatePhoneHandler().PostWithJWT(phone)));
            // Birthday is sent back unchanged from the original model while name and sex change.
            var edit = new UpdateStudentModel { StudentId = student.Id, StudentName = "改名", Sex = "女", Birthday = student.Birthday };
            Assert.True(Done(new UpdateStudentInfoHandler().PostWithJWT(edit)));

            var detail = Data<StudentInfoModel>(new GetStudentInfoHandler(student.Id).GetWithJWT());
            Assert.Equal("改名", detail.StudentName);
            Assert.Equal(1, detail.RelationList.Single(x => x.RelationName == "爸爸").IsMain);
            Assert.Equal("13600000002", detail.RelationList.Single(x => x.RelationName == "爸爸").Phone);
            // A relieved relation stays in RelationList and is only flagged, which is why Single
            // still finds "妈妈".
            Assert.Equal(1, detail.RelationList.Single(x => x.RelationName == "妈妈").IsDel);
        }

        [Fact]
        public void ChangeClass_MovesStudent_AndOldClassShowsChange()
        {
            var from = NewClass();
            var to = NewClass();
            var student = NewStudent(from.ClassId);

            // After the move, the old class has no current students, lists the student under "0"
            // as 调班, and the new class has exactly one current student. The student's ClassList
            // holds two entries.
            Assert.True(Done(new JoinNewClassHandler().PostWithJWT(Join(student.Id, to.ClassId))));

            Assert.Empty(Students(from.ClassId, "1"));
            Assert.Equal(E_Student_Status.调班, Students(from.ClassId, "0").Single().Status);
            Assert.Single(Students(to.ClassId, "1"));
            Assert.Equal(2, Data<StudentInfoModel>(new GetStudentInfoHandler(student.Id).GetWithJWT()).ClassList.Count);
        }

        [Fact]
        public void GraduateAndLeave_ChangeStatus()
        {
            var added = NewClass();
            var graduate = NewStudent(added.ClassId);
            var leave = NewStudent(added.ClassId);

            // Both students leave through LeaveModel. They are told apart under "0" by id, each
            // with its own status, while the class's current list is empty.
            Assert.True(Done(new GraduationHandler().PostWithJWT(LeaveModel(graduate.Id))));
            Assert.True(Done(new LeaveSchoolHandler().PostWithJWT(LeaveModel(leave.Id))));
            Assert.Empty(Students(added.ClassId, "1"));
            Assert.Equal(E_Student_Status.毕业, Students(added.ClassId, "0").Single(s => s.Id == graduate.Id).Status);
            Assert.Equal(E_Student_Status.退学, Students(added.ClassId, "0").Single(s => s.Id == leave.Id).Status);
        }

        [Fact]
        public void BatchChangeClassAndBatchGraduation_ApplyToEverySelectedStudent()
        {
            var from = NewClass();
            var to = NewClass();
            var ids = new[] { NewStudent(from.ClassId).Id, NewStudent(from.ClassId).Id };

            // The batch posts one JoinNewClassModel per id, and both must then be current in the
            // target class. The batch graduation that follows must leave that class with no
            // current students.
            Assert.True(Done(new BatchJoinNewClassHandler().PostWithJWT(ids.Select(id => Join(id, to.ClassId)).ToList())));
            Assert.Equal(2, Students(to.ClassId, "1").Count);

            Assert.True(Done(new BatchGraduationHandler().PostWithJWT(ids.Select(LeaveModel).ToList())));
            Assert.Empty(Students(to.ClassId, "1"));
        }
        #endregion

        #region 教师管理
        [Fact]
        public void AddTeacher_IsListedInSchoolAndClass()
        {
            var added = NewClass();
            var teacher = NewTeacher(added.ClassId);

            // The school-wide current list is searched by id because other tests add teachers too.
            // The class-filtered list, for a fresh class, must hold only this teacher.
            var row = Teachers(string.Empty, 1).Single(t => t.TeacherId == teacher.TeacherId);
            Assert.Equal(added.ClassName, row.ClassName);
            Assert.Equal(E_Teacher_Status.正常, row.CurrentStatus);
            Assert.Equal(teacher.TeacherId, Teachers(added.ClassId, 1).Single().TeacherId);
        }

        [Fact]
        public void SamePhone_NamesTheTeacherUsingIt()
        {
            var first = NewTeacher(string.Empty);

            // The first argument is a fresh GUID, not the first teacher's id. Data is read as raw
            // text, without the ResponseStatus check that Data and Done make, and it must contain
            // the name of the teacher already using the phone.
            var message = new GetSamePhoneTeacherHandler(Guid.NewGuid().ToString(), first.Phone).GetWithJWT().Data.ToString();

            Assert.Contains(first.TeacherName, message);
        }

        [Fact]
        public void EditTeacher_SavesWhatTheFormShows()
        {
            var teacher = NewTeacher(string.Empty);
            // The edit form is loaded from GetTeacherInfoForUpdate and posted back with only name
            // and duty changed. It is then read through GetTeacherInfo, where the duty shows as
            // DutyName.
            var model = Data<AddTeacherModel>(new GetTeacherInfoForUpdateHandler(teacher.TeacherId).GetWithJWT());
            model.TeacherName = Unique("改名");
            model.SchoolDutyName = "园长";

            Assert.True(Done(new UpdateTeacherInfoHandler().PostWithJWT(model)));

            var info = Data<TeacherInfoModel>(new GetTeacherInfoHandler(teacher.TeacherId).GetWithJWT());
            Assert.Equal(model.TeacherName, info.TeacherName);
            Assert.Equal("园长", info.DutyName);
        }

        [Fact]
        public void ChangeClassLeaveAndRestoreTeacher()
        {
            var from = NewClass();
            var to = NewClass();
            var teacher = NewTeacher(from.ClassId);

            // The teacher moves into the new class with PositionId 2. The old class then lists the
            // teacher under status 2 as 离班, and the new class has one current teacher.
            var change = new AddTeacherClassModel { ChangeDate = DateTime.Today, NewClassId = to.ClassId, PositionId = 2, TeacherId = teacher.TeacherId };
            Assert.True(Done(new ChangeTeacherClassHandler().PostWithJWT(change)));
            Assert.Equal(E_Teacher_Status.离班, Teachers(from.ClassId, 2).Single().CurrentStatus);
            Assert.Single(Teachers(to.ClassId, 1));

            var leave = new LeaveTeacherModel { LeaveDate = DateTime.Today, TeacherId = teacher.TeacherId, UserId = ConfigBase.UserId };
            // After leaving, the teacher is listed school-wide under status 2 as 离职, and the new
            // class has no current teacher left.
            Assert.True(Done(new LeaveTeacherHandler().PostWithJWT(leave)));
            Assert.Equal(E_Teacher_Status.离职, Teachers(string.Empty, 2).Single(t => t.TeacherId == teacher.TeacherId).CurrentStatus);
            Assert.Empty(Teachers(to.ClassId, 1));

            var restore = new RestoreTeacherModel { RestoreDate = DateTime.Today, TeacherId = teacher.TeacherId, SchoolId = ConfigBase.SchoolId };
            // The restore answers with an E_Restore_Status rather than a boolean. Afterwards the
            // teacher is back in the school-wide current list.
            Assert.Equal(E_Restore_Status.成功, Data<E_Restore_Status>(new RestoreTeacherHandler().PostWithJWT(restore)));
            Assert.Contains(Teachers(string.Empty, 1), t => t.TeacherId == teacher.TeacherId);
        }

        [Fact]
        public void ResetTeacherPassword_Succeeds()
        {
            // Only the success flag is checked. The new password itself is never read.
            Assert.True(Done(new ResetTeacherPasswordHandler().PostWithJWT(NewTeacher(string.Empty).TeacherId)));
        }

        [Fact]
        public void Departments_AddRenameMoveAndDelete()
        {
            Func<List<SchoolDepartmentListModel>> list = () => Data<List<SchoolDepartmentListModel>>(new GetDepartmentListHandler(ConfigBase.SchoolId).GetWithJWT());
            // Max throws on an empty list, so at least one department must already exist. The new
            // department takes one past the highest OrderNum.
            int orderNum = list().Max(d => d.OrderNum) + 1;
            var add = new AddSchoolDepartmentModel { DepartmentName = Unique("部门"), Id = Guid.NewGuid().ToString(), OrderNum = orderNum, SchoolId = ConfigBase.SchoolId };
            Assert.True(Done(new AddSchoolDepartmentHandler().PostWithJWT(add)));

            string name = Unique("改名");
            Assert.True(Done(new UpdateDepartmentNameHandler().PostWithJWT(new Dictionary<string, string> { { "departmentId", add.Id }, { "departmentName", name } })));
            // MoveUpCommand
            var up = new Dictionary<string, string> { { "departmentId", add.Id }, { "orderNum", (orderNum - 1).ToString() } };
            // Moving up sends an orderNum one lower. If the highest was 3, the department is added
            // at 4 and moved to 3, and Single then requires that only the renamed department sits
            // at 3.
            Assert.True(Done(new UpdateDepartmentSortHandler().PostWithJWT(up)));
            Assert.Equal(name, list().Single(d => d.OrderNum == orderNum - 1).DepartmentName);

            // The department's members are handed to changeDepartmentId, which is taken from the
            // last entry of the list as fetched at this point.
            var del = new Dictionary<string, string> { { "departmentId", add.Id }, { "changeDepartmentId", list().Last().Id }, { "userId", ConfigBase.UserId } };
            Assert.True(Done(new DelDepartmentHandler().PostWithJWT(del)));
            Assert.DoesNotContain(list(), d => d.Id == add.Id);
        }
        #endregion
    }
}
