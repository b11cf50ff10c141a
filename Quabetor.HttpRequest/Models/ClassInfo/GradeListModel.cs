/*
 * Holds one grade row for display: identifier, name, level, number of classes and a free string
 * tag. Only GradeName raises a property change through the MvvmLight base class, so later changes
 * to the other properties do not reach a bound view.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public class GradeListModel : ViewModelBase
    {
        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId
        {
            get;
            set;
        }


        /// <summary>
        /// 年级名
        /// </summary>
        private string gradeName;
        public string GradeName
        {
            get
            {
                return gradeName;
            }
            set
            {
                gradeName = value;
                // Notifies on every assignment, including one that repeats the current name.
                RaisePropertyChanged("GradeName");
            }
        }


        /// <summary>
        /// 年级等级
        /// </summary>
        public int GradeLevel
        {
            get;
            set;
        }



        /// <summary>
        /// 班级数
        /// </summary>
        public int ClassNum
        {
            get;
            set;
        }


        /// <summary>
        /// 标记
        /// </summary>
        public string Tag
        {
            get;
            set;
        }

    }
}
