/*
 * Represents a music item as read from JSON, plus the client-side state of its upload. Because the
 * class opts in to serialization, Json.NET reads and writes only MusicId, MusicName, TotalTime,
 * AddDate and MusicPath. IsNew, IsUploading, UploadComplated and UploadPercent are never
 * serialized and start at false or zero after deserializing. These four state properties raise
 * changes through the MvvmLight base class on every assignment, so a view can track an upload
 * while it runs.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Quabetor.HttpRequest.Models.Music
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class MusicModel : ViewModelBase
    {
        /// <summary>
        /// 音乐ID
        /// </summary>
        [JsonProperty()]
        public string MusicId
        {
            get;
            set;
        }



        /// <summary>
        /// 音乐名
        /// </summary>
        [JsonProperty()]
        public string MusicName
        {
            get;
            set;
        }



        /// <summary>
        /// 总时长
        /// </summary>
        [JsonProperty()]
        public string TotalTime
        {
            get;
            set;
        }



        /// <summary>
        /// 上传日期
        /// </summary>
        [JsonProperty()]
        public DateTime AddDate
        {
            get;
            set;
        }



        /// <summary>
        /// 资源路径
        /// </summary>
        [JsonProperty()]
        public string MusicPath
        {
            get;
            set;
        }


        /// <summary>
        /// 最新上传
        /// </summary>
        private bool isNew;
        public bool IsNew
        {
            get
            {
                return isNew;
            }
            set
            {
                isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }


        /// <summary>
        /// 正在上传中
        /// </summary>
        private bool isUploading;
        public bool IsUploading
        {
            get
            {
                return isUploading;
            }
            set
            {
                isUploading = value;
                RaisePropertyChanged("IsUploading");
            }
        }


        /// <summary>
        /// 上传完成
        /// </summary>
        private bool uploadComplated;
        public bool UploadComplated
        {
            get
            {
                return uploadComplated;
            }
            set
            {
                uploadComplated = value;
                RaisePropertyChanged("UploadComplated");
            }
        }


        /// <summary>
        /// 上传进度
        /// </summary>
        private double uploadPercent;
        public double UploadPercent
        {
            get
            {
                return uploadPercent;
            }
            // Nothing limits the value to a range, so the caller's scale decides its meaning.
            // Every update raises a notification, which can happen often during an upload.
            set
            {
                uploadPercent = value;
                RaisePropertyChanged("UploadPercent");
            }
        }
    }
}
