/*
 * Represents a school year row read from JSON, with its dates, an E_SchoolYear_Status value, class
 * and student counts and its semesters. The class opts in to serialization, so only members marked
 * JsonProperty are read or written. IsLast has no attribute, so Json.NET skips it and it stays
 * false after deserializing until client code sets it. No property notifies, so the object suits
 * displaying values as they were loaded.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quabetor.HttpRequest.Models.SchoolYear
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class SchoolYearListModel
    {

        /// <summary>
        /// 学年ID
        /// </summary>
        [JsonProperty()]
        public string YearId
        {
            get;
            set;
        }



        /// <summary>
        /// 学年名
        /// </summary>
        [JsonProperty()]
        public string YearName
        {
            get;
            set;
        }



        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty()]
        public DateTime StartDate
        {
            get;
            set;
        }



        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty()]
        public DateTime EndDate
        {
            get;
            set;
        }



        /// <summary>
        /// 学年状态
        /// </summary>
        [JsonProperty()]
        public E_SchoolYear_Status SchoolYearStatus
        {
            get;
            set;
        }



        /// <summary>
        /// 班级数量
        /// </summary>
        [JsonProperty()]
        public int ClassNum
        {
            get;
            set;
        }



        /// <summary>
        /// 学生数量
        /// </summary>
        [JsonProperty()]
        public int StudentNum
        {
            get;
            set;
        }



        /// <summary>
        /// 学期列表
        /// </summary>
        [JsonProperty()]
        public List<SemesterModel> SemesterList
        {
            get;
            set;
        }

        /// <summary>
        /// Set by client code only; a JSON field of this name in the input is ignored.
        /// </summary>
        public bool IsLast
        {
            get;
            set;
        }
    }
}
