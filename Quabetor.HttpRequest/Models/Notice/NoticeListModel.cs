/*
 * Represents one notice as read from JSON for a list view: title, content, class limits, reader
 * limit, author, date, attached media, comment and like counts, read counts for teachers and
 * students, and a deleted flag. LimitGradeStr and LimitUserStr carry no JsonProperty, so Json.NET
 * skips them and they stay null after deserializing until client code fills them. IsDel is the
 * only property that raises a change through the MvvmLight base class, so marking a notice deleted
 * in place updates a bound view while the other fields do not notify.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Models.Notice;

namespace Quabetor.HttpRequest.Models.Notice
{
    /// <summary>
    /// OptIn reverses Json.NET's default of including every public property, so only members marked
    /// JsonProperty are read or written.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class NoticeListModel : ViewModelBase
    {
        /// <summary>
        /// 公告ID
        /// </summary>
        [JsonProperty()]
        public string NoticeId
        {
            get;
            set;
        }



        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty()]
        public string Title
        {
            get;
            set;
        }


        /// <summary>
        /// 内容
        /// </summary>
        [JsonProperty()]
        public string Content
        {
            get;
            set;
        }



        /// <summary>
        /// 限制班级
        /// </summary>
        [JsonProperty()]
        public List<string> LimitClassList
        {
            get;
            set;
        }



        /// <summary>
        /// 限制班级
        /// </summary>
        [JsonProperty()]
        public string LimitClassStr
        {
            get;
            set;
        }



        /// <summary>
        /// 限制阅读人
        /// </summary>
        [JsonProperty()]
        public int LimitUser
        {
            get;
            set;
        }



        /// <summary>
        /// 添加人ID
        /// </summary>
        [JsonProperty()]
        public string AdderId
        {
            get;
            set;
        }



        /// <summary>
        /// 添加人姓名
        /// </summary>
        [JsonProperty()]
        public string AdderName
        {
            get;
            set;
        }



        /// <summary>
        /// 添加日期
        /// </summary>
        [JsonProperty()]
        public DateTime AddDate
        {
            get;
            set;
        }


        /// <summary>
        /// 图片集合
        /// </summary>
        [JsonProperty()]
        public List<PubPhotoModel> PhotoList
        {
            get;
            set;
        }


        /// <summary>
        /// 视频
        /// </summary>
        [JsonProperty()]
        public PubVideoModel VideoInfo
        {
            get;
            set;
        }


        /// <summary>
        /// 链接
        /// </summary>
        [JsonProperty()]
        public PubLinkModel Link
        {
            get;
            set;
        }


        /// <summary>
        /// 附件
        /// </summary>
        [JsonProperty()]
        public PubFileModel FileInfo
        {
            get;
            set;
        }


        /// <summary>
        /// 是否允许评论
        /// </summary>
        [JsonProperty()]
        public int IsAllowComment
        {
            get;
            set;
        }



        /// <summary>
        /// 评论数
        /// </summary>
        [JsonProperty()]
        public int CommentNum
        {
            get;
            set;
        }



        /// <summary>
        /// 点赞数量
        /// </summary>
        [JsonProperty()]
        public int GoodNum
        {
            get;
            set;
        }



        /// <summary>
        /// 老师阅读数
        /// </summary>
        [JsonProperty()]
        public int ViewTeacherNum
        {
            get;
            set;
        }



        /// <summary>
        /// 学生阅读数
        /// </summary>
        [JsonProperty()]
        public int ViewStudentNum
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已删除
        /// </summary>
        private bool isDel;
        /// <summary>
        /// JsonProperty sits on the property, not on the backing field, so deserializing goes
        /// through the setter and raises IsDel once for the new object.
        /// </summary>
        [JsonProperty()]
        public bool IsDel
        {
            get
            {
                return isDel;
            }
            set
            {
                isDel = value;
                RaisePropertyChanged("IsDel");
            }
        }

        /// <summary>
        /// Has no JsonProperty, so this string is never read from or written to JSON and holds only
        /// what client code assigns.
        /// </summary>
        public string LimitGradeStr
        {
            get;
            set;
        }


        /// <summary>
        /// Also outside serialization. Like LimitGradeStr, it is a plain auto-property that does
        /// not notify on change.
        /// </summary>
        public string LimitUserStr
        {
            get;
            set;
        }
    }
}
