/*
 * Represents one holiday group in a list bound to a view, with its group id, name, start and end
 * dates, IsWork flag, E_Holidays_Object value and note. HolidaysName, IsWork, ObjectType and Note
 * notify bindings through the MvvmLight base class on every assignment, even with an unchanged
 * value. GroupId, StartDate and EndDate are plain auto-properties, so a bound view does not see
 * later changes to them. HolidaysModel carries one FullDate, while this model spans a range.
 */
using System;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.Holiday
{
    /// <summary>
    /// 节假日列表模型
    /// </summary>
    public class HolidaysListModel : ViewModelBase
    {
        /// <summary>
        /// 分组ID
        /// </summary>
        public string GroupId
        {
            get;
            set;
        }


        /// <summary>
        /// 节假日名称
        /// </summary>
        private string holidaysName;
        public string HolidaysName
        {
            get
            {
                return holidaysName;
            }
            set
            {
                holidaysName = value;
                RaisePropertyChanged("HolidaysName");
            }
        }



        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDate
        {
            get;
            set;
        }



        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate
        {
            get;
            set;
        }



        /// <summary>
        /// 是否工作
        /// </summary>
        private bool isWork;
        public bool IsWork
        {
            get
            {
                return isWork;
            }
            set
            {
                isWork = value;
                RaisePropertyChanged("IsWork");
            }
        }



        /// <summary>
        /// 群体类型
        /// </summary>
        private E_Holidays_Object objectType;

        public E_Holidays_Object ObjectType
        {
            get
            {
                return objectType;
            }
            set
            {
                objectType = value;
                // Each notifying setter passes its property name as a string literal, so renaming
                // a property without updating the literal leaves bindings unrefreshed.
                RaisePropertyChanged("ObjectType");
            }
        }


        /// <summary>
        /// 说明
        /// </summary>
        private string note;
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
                RaisePropertyChanged("Note");
            }
        }
    }
}
