/*
 * Holds the editable state of a notice being composed: title, content, target grade ids, a reader
 * limit, a comment flag, owner fields and an attached photo list, video, link and file as
 * FileModel values. It derives from the MvvmLight ViewModelBase so a form can bind to it directly.
 * Title, Content, LimitUser and IsAllowComment compare the incoming value first and raise a change
 * only when it differs. The list and FileModel properties raise on every assignment. NoticeId,
 * SchoolId, AdderId and AddDate are plain auto-properties that never notify.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.Notice
{
    public class AddNoticeModel : ViewModelBase
    {
        /// <summary>
        /// 公告ID
        /// </summary>
        public string NoticeId
        {
            get;
            set;
        }



        /// <summary>
        /// 标题
        /// </summary>
        private string title = string.Empty;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // The static string.Equals accepts null on either side and compares ordinally.
                // Setting the same text again raises nothing, while switching between null and the
                // initial empty string counts as a change.
                if (!string.Equals(title, value))
                {
                    title = value;
                    base.RaisePropertyChanged("Title");
                }
            }
        }



        /// <summary>
        /// 内容
        /// </summary>
        private string content = string.Empty;
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                if (!string.Equals(content, value))
                {
                    content = value;
                    base.RaisePropertyChanged("Content");
                }
            }
        }



        /// <summary>
        /// 班级集合
        /// </summary>
        private List<string> limitGradeIdList;
        public List<string> LimitGradeIdList
        {
            get
            {
                return limitGradeIdList;
            }
            set
            {
                // The field has no initializer, so the list is null until one is assigned. Only
                // replacing the list notifies: adding grade ids to the existing List raises
                // nothing, because List<string> does not report its own changes.
                limitGradeIdList = value;
                base.RaisePropertyChanged("LimitGradeIdList");
            }
        }



        /// <summary>
        /// 限制阅读人
        /// </summary>
        private int limitUser;
        public int LimitUser
        {
            get
            {
                return limitUser;
            }
            set
            {
                // Comparing before assigning means a repeated write of the same number, such as 0
                // over the initial 0, raises no notification.
                if (!limitUser.Equals(value))
                {
                    limitUser = value;
                    base.RaisePropertyChanged("LimitUser");
                }
            }
        }


        /// <summary>
        /// 是否允许评论
        /// </summary>
        private int isAllowComment = 1;
        /// <summary>
        /// Starts at 1 rather than 0, so a new notice carries the value 1 unless the form changes
        /// it.
        /// </summary>
        public int IsAllowComment
        {
            get
            {
                return isAllowComment;
            }
            set
            {
                if (!isAllowComment.Equals(value))
                {
                    isAllowComment = value;
                    base.RaisePropertyChanged("IsAllowComment");
                }
            }
        }



        /// <summary>
        /// 学校ID
        /// </summary>
        public string SchoolId
        {
            get;
            set;
        }



        /// <summary>
        /// 添加人ID
        /// </summary>
        public string AdderId
        {
            get;
            set;
        }


        /// <summary>
        /// 添加日期
        /// </summary>
        public DateTime AddDate
        {
            get;
            set;
        }



        /// <summary>
        /// 图片集合
        /// </summary>
        private List<FileModel> photoList;
        public List<FileModel> PhotoList
        {
            get
            {
                return photoList;
            }
            set
            {
                // photoList is null until assigned. As with the grade list, a bound view refreshes
                // only when a new list is set, not when a FileModel is added to the current one.
                photoList = value;
                base.RaisePropertyChanged("PhotoList");
            }
        }



        /// <summary>
        /// 视频
        /// </summary>
        private FileModel videoInfo;
        public FileModel VideoInfo
        {
            get
            {
                return videoInfo;
            }
            set
            {
                videoInfo = value;
                base.RaisePropertyChanged("VideoInfo");
            }
        }



        /// <summary>
        /// 链接
        /// </summary>
        private FileModel link;
        public FileModel Link
        {
            get
            {
                return link;
            }
            set
            {
                link = value;
                base.RaisePropertyChanged("Link");
            }
        }


        /// <summary>
        /// 附件
        /// </summary>
        private FileModel fileInfo;
        public FileModel FileInfo
        {
            get
            {
                return fileInfo;
            }
            set
            {
                fileInfo = value;
                base.RaisePropertyChanged("FileInfo");
            }
        }
    }
}
