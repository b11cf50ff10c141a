/*
 * Describes a single holiday day: an id, a name, one FullDate, the IsWork flag, an
 * E_Holidays_Object value and a note. None of the properties notify, so the object suits transfer
 * or read-only display. HolidaysListModel covers a date range instead.
 */
using System;

namespace Quabetor.HttpRequest.Models.Holiday
{
    public class HolidaysModel
    {
        public string HolidaysId
        {
            get;
            set;
        }


        /// <summary>
        /// 节假日名
        /// </summary>
        public string HolidaysName
        {
            get;
            set;
        }


        /// <summary>
        /// 日期
        /// </summary>
        public DateTime FullDate
        {
            get;
            set;
        }


        /// <summary>
        /// 是否工作
        /// </summary>
        public bool IsWork
        {
            get;
            set;
        }


        /// <summary>
        /// 群体类型
        /// </summary>
        public E_Holidays_Object ObjectType
        {
            get;
            set;
        }


        /// <summary>
        /// 说明
        /// </summary>
        public string Note
        {
            get;
            set;
        }
    }
}
