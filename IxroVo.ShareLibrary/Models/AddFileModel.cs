/*
 * Holds one locally added picture or video as a bindable MVVM Light view model. Serialization is
 * opt-in, so only Id, FileName, FileUrl, FileThumbnail, FileType and IsNew are written to or read
 * from JSON. ThumbImageSource and AddTime exist only in memory and come back with their defaults
 * after a round trip. Most setters raise PropertyChanged so bound views refresh, but FileName does
 * not.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Windows.Media;

namespace IxroVo.ShareLibrary.Models
{
    /// <summary>
    /// 添加的本地图片/视频
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AddFileModel : ViewModelBase
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }

        private string fileName;

        /// <summary>
        /// Unlike the other setters, this one raises no PropertyChanged. A binding therefore only
        /// sees the value present when it reads the property.
        /// </summary>
        [JsonProperty(PropertyName = "FileName")]
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
            }
        }

        private string fileUrl;
        [JsonProperty(PropertyName = "FileUrl")]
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
        [JsonProperty(PropertyName = "FileThumbnail")]
        public string FileThumbnail
        {
            get { return fileThumbnail; }
            set
            {
                fileThumbnail = value;
                RaisePropertyChanged("FileThumbnail");
            }
        }

        /// <summary>
        /// 文件类型（0-图片，1-视频）
        /// </summary>
        private int fileType = 0;
        /// <summary>
        /// The field starts at 0. An object built in code, or deserialized from JSON that lacks
        /// FileType, therefore carries 0.
        /// </summary>
        [JsonProperty(PropertyName = "FileType")]
        public int FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                RaisePropertyChanged("FileType");
            }
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        public ImageSource ThumbImageSource { get; set; }

        private bool isNew = false;
        /// <summary>
        /// Defaults to false and is persisted with the other JsonProperty members, so the flag
        /// survives saving and reloading.
        /// </summary>
        [JsonProperty(PropertyName = "IsNew")]
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }

        private DateTime addTime;

        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization it is never saved. After
        /// deserializing, it holds default(DateTime) until set.
        /// </summary>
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
