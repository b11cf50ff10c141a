/*
 * Holds a school's profile and daily machine settings for a form bound through the MvvmLight base
 * class: name, logo, level name, head's name, phone, address, latest arrival and earliest leaving
 * times, automatic power-on and power-off times, and entry and exit ring values. Every property
 * except SchoolId raises a change on every assignment, including one that repeats the current
 * value. All of them are strings, times and ring values included, so their format is whatever the
 * source supplies and nothing here parses it.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.SchoolInfo
{
    public class SchoolInfoModel : ViewModelBase
    {
        /// <summary>
        /// No notification, so replacing SchoolId after a view binds does not refresh that view.
        /// </summary>
        public string SchoolId
        {
            get;
            set;
        }


        /// <summary>
        /// 学校名
        /// </summary>
        private string schoolName;
        public string SchoolName
        {
            get
            {
                return schoolName;
            }
            set
            {
                schoolName = value;
                // Each setter passes its property name as a string literal, so renaming a property
                // without updating that literal leaves bound views stale.
                RaisePropertyChanged("SchoolName");
            }
        }


        /// <summary>
        /// 学校LOGO
        /// </summary>
        private string schoolLogo;
        public string SchoolLogo
        {
            get
            {
                return schoolLogo;
            }
            set
            {
                schoolLogo = value;
                RaisePropertyChanged("SchoolLogo");
            }
        }


        /// <summary>
        /// 学校类型名
        /// </summary>
        private string schoolLevel;
        /// <summary>
        /// A string name here, while UpdateSchoolModel sends SchoolLevel as an int, so a form that
        /// edits this value must map between the two.
        /// </summary>
        public string SchoolLevel
        {
            get
            {
                return schoolLevel;
            }
            set
            {
                schoolLevel = value;
                RaisePropertyChanged("SchoolLevel");
            }
        }


        /// <summary>
        /// 园长姓名
        /// </summary>
        private string presidentName;
        public string PresidentName
        {
            get
            {
                return presidentName;
            }
            set
            {
                presidentName = value;
                RaisePropertyChanged("PresidentName");
            }
        }


        /// <summary>
        /// 联系电话
        /// </summary>
        private string phoneNumber;
        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }
            set
            {
                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }


        /// <summary>
        /// 学校地址
        /// </summary>
        private string schoolAddress;
        public string SchoolAddress
        {
            get
            {
                return schoolAddress;
            }
            set
            {
                schoolAddress = value;
                RaisePropertyChanged("SchoolAddress");
            }
        }


        /// <summary>
        /// 最晚入校时间
        /// </summary>
        private string lastestInTime;
        /// <summary>
        /// Kept as a string, so comparing it with a clock time requires the caller to parse it
        /// first.
        /// </summary>
        public string LastestInTime
        {
            get
            {
                return lastestInTime;
            }
            set
            {
                lastestInTime = value;
                RaisePropertyChanged("LastestInTime");
            }
        }


        /// <summary>
        /// 最早离校时间
        /// </summary>
        private string earliestOutTime;
        public string EarliestOutTime
        {
            get
            {
                return earliestOutTime;
            }
            set
            {
                earliestOutTime = value;
                RaisePropertyChanged("EarliestOutTime");
            }
        }


        /// <summary>
        /// 自动开机时间
        /// </summary>
        private string onTime;
        public string OnTime
        {
            get
            {
                return onTime;
            }
            set
            {
                onTime = value;
                RaisePropertyChanged("OnTime");
            }
        }


        /// <summary>
        /// 自动关机时间
        /// </summary>
        private string offTime;
        public string OffTime
        {
            get
            {
                return offTime;
            }
            set
            {
                offTime = value;
                RaisePropertyChanged("OffTime");
            }
        }


        /// <summary>
        /// 入校铃声
        /// </summary>
        private string inRing;
        /// <summary>
        /// InRing and OutRing are strings here but ints in MachineConfigModel, so values cannot be
        /// copied between the two without conversion.
        /// </summary>
        public string InRing
        {
            get
            {
                return inRing;
            }
            set
            {
                inRing = value;
                RaisePropertyChanged("InRing");
            }
        }


        /// <summary>
        /// 出校铃声
        /// </summary>
        private string outRing;
        public string OutRing
        {
            get
            {
                return outRing;
            }
            set
            {
                outRing = value;
                RaisePropertyChanged("OutRing");
            }
        }
    }
}
