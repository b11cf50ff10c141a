/*
 * Holds one student's attendance totals read from JSON: identity, class, main parent, total,
 * attended and absent day counts and a double attendance rate. Only members marked JsonProperty
 * take part in serialization, so ReturnMoney and IsSelected are client-side values that start at
 * zero and false. IsSelected raises a change through the MvvmLight base class on every assignment
 * so a list can show the selection.
 */
using Newtonsoft.Json;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.StudentAttend
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class StudentAttendStatisticsModel : ViewModelBase
    {
        [JsonProperty()]
        public string StudentId
        {
            get;
            set;
        }


        [JsonProperty()]
        public string StudentNo
        {
            get;
            set;
        }

        [JsonProperty()]
        public string StudentName
        {
            get;
            set;
        }

        [JsonProperty()]
        public string ClassName
        {
            get;
            set;
        }


        [JsonProperty()]
        public string MainParent
        {
            get;
            set;
        }


        [JsonProperty()]
        public int TotalDayCount
        {
            get;
            set;
        }

        [JsonProperty()]
        public int AttendDayCount
        {
            get;
            set;
        }


        [JsonProperty()]
        public int AbsenceDayCount
        {
            get;
            set;
        }


        /// <summary>
        /// Taken as sent; nothing here derives it from AttendDayCount and TotalDayCount.
        /// </summary>
        [JsonProperty()]
        public double AttendRate
        {
            get;
            set;
        }


        public double ReturnMoney
        {
            get;
            set;
        }


        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                base.RaisePropertyChanged("IsSelected");
            }
        }


    }
}
