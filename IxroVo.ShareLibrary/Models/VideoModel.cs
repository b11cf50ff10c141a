/*
 * Bindable view model for one video entry: an ID, file name, file and thumbnail addresses, class,
 * teacher, source and add time. Every property except Id raises PropertyChanged on set, so a bound
 * list item refreshes when any of them changes. It has no JSON attributes or logic, and its
 * members match ImageModel one for one.
 */
using GalaSoft.MvvmLight;
using System;

namespace IxroVo.ShareLibrary.Models
{
    public class VideoModel : ViewModelBase
    {
        /// <summary>
        /// A plain auto-property with no change notification. A binding only sees a later change if
        /// it reads the property again.
        /// </summary>
        public string Id { get; set; }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set
            {
                // Values are stored as given, with no comparison or validation, and
                // PropertyChanged fires even when the value is unchanged.
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        private string fileUrl;
        public string FileUrl
        {
            get { return fileUrl; }
            set
            {
                fileUrl = value;
                RaisePropertyChanged("FileUrl");
            }
        }

        private string fileThumbnail;
        public string FileThumbnail
        {
            get { return fileThumbnail; }
            set
            {
                fileThumbnail = value;
                RaisePropertyChanged("FileThumbnail");
            }
        }

        private string className;
        public string ClassName
        {
            get { return className; }
            set
            {
                className = value;
                RaisePropertyChanged("ClassName");
            }
        }

        private string teacherName;

        public string TeacherName
        {
            get { return teacherName; }
            set
            {
                teacherName = value;
                RaisePropertyChanged("TeacherName");
            }
        }

        private string fileSource;

        public string FileSource
        {
            get { return fileSource; }
            set
            {
                fileSource = value;
                RaisePropertyChanged("FileSource");
            }
        }

        private DateTime addTime;

        public DateTime AddTime
        {
            get { return addTime; }
            set
            {
                addTime = value;
                RaisePropertyChanged("AddTime");
            }
        }
    }
}
