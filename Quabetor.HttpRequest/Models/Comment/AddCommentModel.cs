namespace Quabetor.HttpRequest.Models.Comment
{
    /// <summary>
    /// Request body for posting a comment or a reply.
    /// </summary>
    public class AddCommentModel
    {
        /// <summary>
        /// 评论ID
        /// </summary>
        public string CommentId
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
        public string UserId
        {
            get;
            set;
        }


        /// <summary>
        /// 对象ID
        /// </summary>
        public string ObjectId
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
        /// 评论对象发布人ID
        /// </summary>
        public string ObjectSenderId
        {
            get;
            set;
        }


        /// <summary>
        /// 回复人Id
        /// </summary>
        public string ReplyId
        {
            get;
            set;
        }


        /// <summary>
        /// 回复人名字
        /// </summary>
        public string ReplyUserName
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
