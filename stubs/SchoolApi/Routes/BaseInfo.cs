// 学校 Web API 的替身（stand-in）：学年、年级、班级、幼儿与关系人、教师（即 Store.Accounts 的账号）的在园信息。
// 各区域的路由用 BaseInfo.Of(db) 读写同一份。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SchoolApi.Routes
{
    public class SchoolYear
    {
        public string Id, Name;
        public DateTime StartDate, EndDate;
        public List<Semester> Semesters = new List<Semester>();
    }

    public class Semester
    {
        public string Id, Name;
        public DateTime StartDate, EndDate;
    }

    /// <summary>
    /// Level 为年级类型 1~5
    /// </summary>
    public class Grade
    {
        public string Id, YearId, Name;
        public int Level;
    }

    public class SchoolClass
    {
        public string Id, GradeId, Name;
        public int OrderNum;
    }

    /// <summary>
    /// Status 取 E_Student_Status 的值：0 正常，2 毕业，3 退学
    /// </summary>
    public class Student
    {
        public string Id, Name, Sex, GrowingNo, HeadPhoto;
        public DateTime Birthday, JoinDate;
        public int Status;
    }

    /// <summary>
    /// 幼儿在一个班的一段时间：EndDate 为空即现在在这个班；结束时 Status 记下原因（E_Student_Status：2 毕业，3 退学，4 调班）
    /// </summary>
    public class StudentClass
    {
        public string Id, StudentId, ClassId;
        public int StudentNo, Status;
        public DateTime StartDate;
        public DateTime? EndDate;
    }

    /// <summary>
    /// 家长账号（同一手机号码为同一家长）
    /// </summary>
    public class Parent
    {
        public string Id, Phone, Password, GrowingNo;
    }

    /// <summary>
    /// 幼儿与家长的关系；IsMain 1 为主要联系人，IsDel 1 为已解除
    /// </summary>
    public class Relation
    {
        public string Id, StudentId, UserId, RelationName, CardNo;
        public int IsMain, IsDel;
        public DateTime RelationDate;
    }

    /// <summary>
    /// 教师账号的在园信息；Status 取 E_Teacher_Status 的值：0 正常，1 离职
    /// </summary>
    public class Teacher
    {
        public string Id, GrowingNo, SchoolDutyName;
        public int Status;
        public DateTime AddDate;
    }

    /// <summary>
    /// 教师在一个班任职的一段时间，EndDate 为空即现在在这个班；PositionId 为 Positions 的序号 + 1
    /// </summary>
    public class TeacherClass
    {
        public string TeacherId, ClassId;
        public int PositionId;
        public DateTime StartDate;
        public DateTime? EndDate;
    }

    public class BaseInfo
    {
        static readonly ConditionalWeakTable<Store, BaseInfo> all = new ConditionalWeakTable<Store, BaseInfo>();

        /// <summary>
        /// 新建和重置的账号密码
        /// </summary>
        public const string DefaultPassword = "123456";

        /// <summary>
        /// 班级职务，Id 为序号 + 1
        /// </summary>
        public static readonly string[] Positions = { "班主任", "配班教师", "保育员" };

        public static string PositionName(int id)
        {
            return id >= 1 && id <= Positions.Length ? Positions[id - 1] : null;
        }

        public readonly Store Db;
        public readonly List<SchoolYear> Years = new List<SchoolYear>();
        public readonly List<Grade> Grades = new List<Grade>();
        public readonly List<SchoolClass> Classes = new List<SchoolClass>();
        public readonly List<Student> Students = new List<Student>();
        public readonly List<StudentClass> StudentClasses = new List<StudentClass>();
        public readonly List<Parent> Parents = new List<Parent>();
        public readonly List<Relation> Relations = new List<Relation>();
        public readonly List<Teacher> Teachers = new List<Teacher>();
        public readonly List<TeacherClass> TeacherClasses = new List<TeacherClass>();
        int lastNo;

        public static BaseInfo Of(Store db)
        {
            return all.GetValue(db, s => new BaseInfo(s));
        }

        /// <summary>
        /// 起始数据只有设置中学校的当前学年：当前学期为第一学期，其后到学年结束为第二学期
        /// </summary>
        BaseInfo(Store db)
        {
            Db = db;
            var s = db.School;
            if (string.IsNullOrEmpty(s.CurrentYearId)) return;
            var year = new SchoolYear { Id = s.CurrentYearId, Name = s.CurrentYearName, StartDate = s.CurrentYearStartDate, EndDate = s.CurrentYearEndDate };
            year.Semesters.Add(new Semester { Id = s.CurrentSemesterId, Name = s.CurrentSemesterName, StartDate = s.CurrentSemesterStartDate, EndDate = s.CurrentSemesterEndDate });
            year.Semesters.Add(new Semester { Id = Store.NewId(), Name = "第二学期", StartDate = s.CurrentSemesterEndDate.AddDays(1), EndDate = s.CurrentYearEndDate });
            Years.Add(year);
        }

        /// <summary>
        /// 成长记录编号，依次增加
        /// </summary>
        public string NextNo()
        {
            return (++lastNo).ToString("D8");
        }

        public Grade GradeOf(SchoolClass c)
        {
            return Grades.FirstOrDefault(g => g.Id == c.GradeId);
        }

        /// <summary>
        /// 学年的班级（gradeId 为空时全部年级），按年级类型和班级序号排
        /// </summary>
        public List<SchoolClass> ClassesOf(string yearId, string gradeId)
        {
            return Classes.Where(c => GradeOf(c).YearId == yearId && (string.IsNullOrEmpty(gradeId) || c.GradeId == gradeId))
                .OrderBy(c => GradeOf(c).Level).ThenBy(c => c.OrderNum).ToList();
        }

        public SchoolClass ClassOf(string id)
        {
            return Classes.FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// 幼儿现在所在的班（没有时为 null）
        /// </summary>
        public StudentClass CurrentClassOf(string studentId)
        {
            return StudentClasses.FirstOrDefault(x => x.StudentId == studentId && x.EndDate == null);
        }

        /// <summary>
        /// 幼儿的主要联系人（没有时为 null）
        /// </summary>
        public Relation MainRelationOf(string studentId)
        {
            return Relations.FirstOrDefault(x => x.StudentId == studentId && x.IsMain == 1 && x.IsDel == 0);
        }

        public Parent ParentOf(Relation relation)
        {
            return relation == null ? null : Parents.FirstOrDefault(p => p.Id == relation.UserId);
        }

        /// <summary>
        /// 账号的教师信息，第一次用到时建立
        /// </summary>
        public Teacher TeacherOf(Account a)
        {
            var t = Teachers.FirstOrDefault(x => x.Id == a.Id);
            if (t == null)
            {
                t = new Teacher { Id = a.Id, GrowingNo = NextNo(), AddDate = DateTime.Now };
                Teachers.Add(t);
            }
            return t;
        }

        /// <summary>
        /// 现在在这个班的教师记录
        /// </summary>
        public List<TeacherClass> CurrentTeachersOf(string classId)
        {
            return TeacherClasses.Where(x => x.ClassId == classId && x.EndDate == null).ToList();
        }

        /// <summary>
        /// 教师现在所在班的记录
        /// </summary>
        public List<TeacherClass> CurrentClassesOf(string teacherId)
        {
            return TeacherClasses.Where(x => x.TeacherId == teacherId && x.EndDate == null).ToList();
        }

        /// <summary>
        /// 这个手机号码的家长账号（同一手机号码为同一家长），没有时建立
        /// </summary>
        public Parent ParentByPhone(string phone)
        {
            var parent = string.IsNullOrEmpty(phone) ? null : Parents.FirstOrDefault(p => p.Phone == phone);
            if (parent == null)
            {
                parent = new Parent { Id = Store.NewId(), Phone = phone, Password = DefaultPassword, GrowingNo = NextNo() };
                Parents.Add(parent);
            }
            return parent;
        }
    }
}
