/*
 * Carries a new school year for one school together with the semesters and grades that belong to
 * it. The start and end dates are full DateTime values. SemesterList holds SemesterModel items and
 * GradeList holds GradeModel items, and both lists stay null unless assigned. OldSchoolYearId and
 * OldSchoolYear name a previous year alongside the new one.
 */
using System;
using System.Collections.Generic;
using Quabetor.HttpRequest.Models.SchoolYear;

namespace Quabetor.HttpRequest.Models.SchoolYear
{
    public class AddSchoolYearModel
    {
        public string SchoolId
        {
            get;
            set;
        }


        public string SchoolName
        {
            get;
            set;
        }


        public string SchoolYearId
        {
            get;
            set;
        }


        public string SchoolYearName
        {
            get;
            set;
        }


        public string OldSchoolYearId
        {
            get;
            set;
        }


        public string OldSchoolYear
        {
            get;
            set;
        }


        public DateTime StartDate
        {
            get;
            set;
        }


        public DateTime EndDate
        {
            get;
            set;
        }


        /// <summary>
        /// 学期集合
        /// </summary>
        public List<SemesterModel> SemesterList
        {
            get;
            set;
        }



        /// <summary>
        /// 年级集合
        /// </summary>
        public List<GradeModel> GradeList
        {
            get;
            set;
        }



        public string AdderId
        {
            get;
            set;
        }
    }
}
