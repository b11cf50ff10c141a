/*
 * Carries the changes for one existing holiday, identified by Id within a school: its name, a
 * single FullDate, the IsWork flag, an E_Holidays_Object value and a note.
 */
using System;

namespace Quabetor.HttpRequest.Models.Holiday
{
    public class UpdateHolidaysModel
    {
        public string Id
        {
            get;
            set;
        }

        public string SchoolId
        {
            get;
            set;
        }

        public string HolidaysName
        {
            get;
            set;
        }


        public DateTime FullDate
        {
            get;
            set;
        }


        public bool IsWork
        {
            get;
            set;
        }


        public E_Holidays_Object ObjectType
        {
            get;
            set;
        }


        public string Note
        {
            get;
            set;
        }
    }
}
