/*
 * Bindable view model for one picture entry: an ID, file name, file and thumbnail addresses,
 * class, teacher, source and add time. Every property except Id raises PropertyChanged on set, so
 * bound views refresh when any of them changes. It has no JSON attributes or logic, and its
 * members match VideoModel one for one.
 */
using GalaSoft.MvvmLight;
using System;

namespace IxroVo.ShareLibrary.Models
{
    /// <summary>
    /// 图片数据
    /// </summary>
    public class ImageModel : ViewModelBase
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
                // The setter does not compare old and new values, so assigning the same value
                // still raises PropertyChanged.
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
