/*
 * Holds one series for data binding through MVVM Light: SeriesName, SeriesDec and IsActive raise
 * PropertyChanged when set, while Id, CreaterName and AddDate notify nothing.
 */
using GalaSoft.MvvmLight;
using System;

namespace Quabetor.HttpRequest.Models.Courseware
{
    public class SerieslistModel : ObservableObject
    {
        public string Id { get; set; }
        private string seriesName;
        public string SeriesName
        {
            get { return seriesName; }
            // The event fires on every assignment, even an unchanged value, and the string must
            // match the property name.
            set { seriesName = value; RaisePropertyChanged("SeriesName"); }
        }
        private string seriesDec;
        public string SeriesDec
        {
            get { return seriesDec; }
            set { seriesDec = value; RaisePropertyChanged("SeriesDec"); }
        }
        public string CreaterName { get; set; }
        public DateTime AddDate { get; set; }
        private int isActive;
        public int IsActive
        {
            get { return isActive; }
            set { isActive = value; RaisePropertyChanged("IsActive"); }
        }
    }
}
