/*
 * Describes a named date range with start and end dates and a list of per-day column models, and
 * raises MVVM Light change notifications for binding in a WPF view. Opt-in JSON serialization
 * stores Index, RangeName, StartDate, EndDate and Dates, and each column in Dates carries its own
 * serialized visibility, header and date. IsSelected is kept only at runtime.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using System;
using GalaSoft.MvvmLight;
using System.Windows;

namespace Quabetor.Modules.TeacherAttend.Models
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class DateRangeModel : ObservableObject
    {
        #region JsonProperty
        /// <summary>
        /// 索引
        /// </summary>
        [JsonProperty]
        public int Index { get; set; }
        /// <summary>
        /// Index, above, is an auto-property, so unlike the properties below it raises no change
        /// notification when set.
        /// </summary>
        private string rangeName;
        /// <summary>
        /// 自定义的名称
        /// </summary>
        [JsonProperty]
        public string RangeName
        {
            get { return rangeName; }
            set
            {
                rangeName = value;
                RaisePropertyChanged(nameof(RangeName));
            }
        }
        private DateTime startDate;
        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty]
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                RaisePropertyChanged(nameof(StartDate));
            }
        }
        private DateTime endDate;
        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty]
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                RaisePropertyChanged(nameof(EndDate));
            }
        }
        /// <summary>
        /// Starts with 31 separate empty column models, each collapsed by its own default, so a new
        /// range has all its columns hidden.
        /// </summary>
        private List<DateColumnModel> dates = new List<DateColumnModel>()
        {
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel(),new DateColumnModel(),
            new DateColumnModel()
        };
        [JsonProperty]
        public List<DateColumnModel> Dates
        {
            get { return dates; }
            set
            {
                // Replacing the whole list notifies binders, but adding to it, removing from it or
                // changing its items does not, because List<T> raises no collection events.
                dates = value;
                RaisePropertyChanged(nameof(Dates));
            }
        }
        #endregion
        /// <summary>
        /// Not marked JsonProperty, so whether the range is selected is lost on save and starts
        /// false after loading.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选择了该项
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }
    }
}
