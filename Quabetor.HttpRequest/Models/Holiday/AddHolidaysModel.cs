/*
 * Carries a holiday range to add for a school: a name, start and end dates, the IsWork flag, an
 * E_Holidays_Object value, a note and a group id. The dates are full DateTime values, so any time
 * part travels with them.
 */
using System;

namespace Quabetor.HttpRequest.Models.Holiday
{
    public class AddHolidaysModel
    {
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


        public string GroupId
        {
            get;
            set;
        }
    }
}
