/*
 * Evaluation detail record using opt-in JSON serialization: Newtonsoft.Json reads and writes only
 * the members marked JsonProperty. BirthdayStr has no attribute, so the serializer skips it and
 * code must fill it after deserialization. The class derives from ViewModelBase so BirthdayStr can
 * notify bound views; the other properties are plain auto-properties that raise no change events.
 */
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 评价详情模型
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AppraiseDetailModel:ViewModelBase
    {
        /// <summary>
        /// 记录详情Id
        /// </summary>
        [JsonProperty]
        public string RecordId { get; set; }

        /// <summary>
        /// 老师名称
        /// </summary>
        [JsonProperty]
        public string TeacherName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty]
        public string HeadPhoto { get; set; }

        /// <summary>
        /// 记录日期
        /// </summary>
        [JsonProperty]
        public DateTime RecordDate { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        [JsonProperty]
        public DateTime Birthday { get; set; }

        /// <summary>
        /// Display copy of the birthday. Nothing here derives it from Birthday, so it stays null
        /// until assigned, and each assignment raises BirthdayStr.
        /// </summary>
        private string birthdayStr;
        /// <summary>
        /// 生日字符串
        /// </summary>
        public string BirthdayStr
        {
            get { return birthdayStr; }
            set
            {
                birthdayStr = value;
                this.RaisePropertyChanged("BirthdayStr");
            }
        }

        /// <summary>
        /// 活动名称
        /// </summary>
        [JsonProperty]
        public string ActivityName { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        [JsonProperty]
        public string ActivityTypeName { get; set; }

        /// <summary>
        /// 记录内容
        /// </summary>
        [JsonProperty]
        public string RecordContent { get; set; }

        /// <summary>
        /// 图片列表
        /// </summary>
        [JsonProperty]
        public List<PubPhotoModel> PhotoList { get; set; }

        /// <summary>
        /// 视频列表
        /// </summary>
        [JsonProperty]
        public List<PubVideoModel> VideoList { get; set; }

        /// <summary>
        /// 领域、目标等列表
        /// </summary>
        [JsonProperty]
        public List<AppraiseLevelModel> LevelList { get; set; }
    }
}
