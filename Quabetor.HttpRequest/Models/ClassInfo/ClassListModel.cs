/*
 * Describes one class row in a list, with its identifier, class and grade names, teacher and
 * student counts and sort order, as read through Json.NET. ClassName and IsSelected notify
 * bindings through the MvvmLight base class on every assignment, even when the value is unchanged.
 * IsSelected holds selection state for the view only.
 */
using Newtonsoft.Json;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.ClassInfo
{
    /// <summary>
    /// OptIn means Json.NET reads and writes only members marked JsonProperty, so IsSelected is
    /// skipped and stays false on every freshly deserialized object.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ClassListModel : ViewModelBase
    {
        /// <summary>
        /// 班级ID
        /// </summary>
        [JsonProperty()]
        public string ClassId
        {
            get;
            set;
        }



        /// <summary>
        /// 班级名
        /// </summary>
        private string className;
        [JsonProperty()]
        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                className = value;
                RaisePropertyChanged("ClassName");
            }
        }



        /// <summary>
        /// 年级名
        /// </summary>
        [JsonProperty()]
        public string GradeName
        {
            get;
            set;
        }



        /// <summary>
        /// 教师数
        /// </summary>
        [JsonProperty()]
        public int TeacherNum
        {
            get;
            set;
        }



        /// <summary>
        /// 学生数
        /// </summary>
        [JsonProperty()]
        public int StudentNum
        {
            get;
            set;
        }



        /// <summary>
        /// 班级序号
        /// </summary>
        [JsonProperty()]
        public int OrderNum
        {
            get;
            set;
        }


        /// <summary>
        /// 是否选择
        /// </summary>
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
                RaisePropertyChanged("IsSelected");
            }
        }

    }
}
