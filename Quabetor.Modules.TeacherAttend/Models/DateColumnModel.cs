/*
 * Holds one date column's state for a view: its visibility, header text, date and week name, each
 * raising a change notification through the MVVM Light base when set. With opt-in serialization,
 * only Visible, Header and Date are written to JSON, and WeekName exists only at runtime.
 */
using System.Windows;

using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Quabetor.Modules.TeacherAttend.Models
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class DateColumnModel : ObservableObject
    {
        /// <summary>
        /// Starts collapsed, so a new column stays hidden until Visible is set.
        /// </summary>
        private Visibility visible = Visibility.Collapsed;
        [JsonProperty]
        public Visibility Visible
        {
            get { return visible; }
            // The setter does no equality check, so it notifies even when the same value is
            // assigned.
            set
            {
                visible = value;
                RaisePropertyChanged(nameof(Visible));
            }
        }
        private string header;
        /// <summary>
        /// 列标题
        /// </summary>
        [JsonProperty]
        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }
        private System.DateTime date;
        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty]
        public System.DateTime Date
        {
            get { return date; }
            set
            {
                date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization it is neither saved nor restored.
        /// </summary>
        private string weekName;
        public string WeekName
        {
            get { return weekName; }
            set
            {
                weekName = value;
                RaisePropertyChanged(nameof(WeekName));
            }
        }

    }
}
