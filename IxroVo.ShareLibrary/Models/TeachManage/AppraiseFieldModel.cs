/*
 * Bindable appraisal field record. With opt-in serialization, Id, FieldName, OrderNum, Intro,
 * IsActive, SchoolId and GradeLevel are persisted. IsSelected is in-memory selection state that
 * never reaches JSON. FieldName, Intro, IsActive and IsSelected raise PropertyChanged on set; the
 * other properties are plain.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace IxroVo.ShareLibrary.Models.TeachManage
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AppraiseFieldModel : ViewModelBase
    {
        /// <summary>
        /// 字段ID
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        private string fieldName;
        [JsonProperty]
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                RaisePropertyChanged("FieldName");
            }
        }

        /// <summary>
        /// 排序编号
        /// </summary>
        [JsonProperty]
        public int OrderNum { get; set; }

        /// <summary>
        /// 介绍
        /// </summary>
        private string intro;
        [JsonProperty]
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
        /// Starts as 1. A new object, or one read from JSON without IsActive, therefore carries 1.
        /// </summary>
        private int isActive = 1;

        /// <summary>
        /// 是否有效
        /// </summary>
        [JsonProperty]
        public int IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// 学校ID
        /// </summary>
        [JsonProperty]
        public string SchoolId { get; set; }

        /// <summary>
        /// 年级水平
        /// </summary>
        [JsonProperty]
        public int GradeLevel { get; set; }

        /// <summary>
        /// Not marked JsonProperty, so selection is lost on serialization and every deserialized
        /// field starts unselected.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
