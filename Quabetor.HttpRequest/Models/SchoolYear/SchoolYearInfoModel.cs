/*
 * Holds one school year's id, name, start and end dates, a user id and its semesters as
 * SemesterModel items. SemesterList is null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.SchoolYear
{
    public class SchoolYearInfoModel
    {
        public string YearId
        {
            get;
            set;
        }


        public string YearName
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


        public string UserId
        {
            get;
            set;
        }


        public List<SemesterModel> SemesterList
        {
            get;
            set;
        }
    }
}
