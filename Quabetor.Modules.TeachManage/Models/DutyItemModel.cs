/*
 * Observable duty item. ItemName, GradeNames and Intro notify bound views when set, while Id,
 * GradeLevels and SchoolId are plain properties. GradeLevels and GradeNames are separate strings,
 * and nothing here keeps the names in step with the levels.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 职责项模型
    /// </summary>
    public class DutyItemModel : ObservableObject
    {
        /// <summary>
        /// 职责项Id
        /// </summary>
        public string Id { get; set; }

        private string itemName;
        /// <summary>
        /// 职责项名称
        /// </summary>
        public string ItemName
        {
            get { return itemName; }
            set
            {
                itemName = value;
                RaisePropertyChanged("ItemName");
            }
        }

        /// <summary>
        /// 年级层级
        /// </summary>
        public string GradeLevels { get; set; }

        /// <summary>
        /// Set independently of GradeLevels; code that changes the levels must also assign this for
        /// the view to show matching names.
        /// </summary>
        private string gradeNames;
        /// <summary>
        /// 年级层级名称
        /// </summary>
        public string GradeNames
        {
            get { return gradeNames; }
            set
            {
                gradeNames = value;
                RaisePropertyChanged("GradeNames");
            }
        }

        private string intro;
        /// <summary>
        /// 简介
        /// </summary>
        public string Intro
        {
            get { return intro; }
            set
            {
                intro = value;
                RaisePropertyChanged("Intro");
            }
        }

        /// <summary>
        /// 幼儿园
        /// </summary>
        public string SchoolId { get; set; }
    }
}
