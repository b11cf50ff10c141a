/*
 * Represents a comment read back for display, with the sender's name, photo and id, the text,
 * date, a score and the id and name of any reply target. ChildComment holds further CommentModel
 * objects, so comments nest into a tree of any depth. The list has no initializer and stays null
 * unless something assigns it, so code that walks the tree must check for null at each level.
 * IsTeacher and IsManage are plain int values, not bool, so callers compare them as numbers.
 */
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Comment
{
    public class CommentModel
    {
        public string CommentId
        {
            get;
            set;
        }


        /// <summary>
        /// 发送人姓名
        /// </summary>
        public string SenderName
        {
            get;
            set;
        }

        /// <summary>
        /// 发送人头像
        /// </summary>
        public string SenderPhoto
        {
            get;
            set;
        }

        /// <summary>
        /// 评论内容
        /// </summary>
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// 发布人ID
        /// </summary>
        public string SenderId
        {
            get;
            set;
        }


        /// <summary>
        /// 评论日期
        /// </summary>
        public DateTime AddDate
        {
            get;
            set;
        }


        /// <summary>
        /// 是否老师
        /// </summary>
        public int IsTeacher
        {
            get;
            set;
        }


        /// <summary>
        /// 是否管理员
        /// </summary>
        public int IsManage
        {
            get;
            set;
        }


        /// <summary>
        /// 父评论ID
        /// </summary>
        public string ParentId
        {
            get;
            set;
        }


        /// <summary>
        /// 回复人姓名
        /// </summary>
        public string ReplyUserName
        {
            get;
            set;
        }


        /// <summary>
        /// 回复人ID
        /// </summary>
        public string ReplyId
        {
            get;
            set;
        }


        /// <summary>
        /// 评论集合
        /// </summary>
        public List<CommentModel> ChildComment
        {
            get;
            set;
        }


        /// <summary>
        /// 评分
        /// </summary>
        public int Score
        {
            get;
            set;
        }
    }
}
