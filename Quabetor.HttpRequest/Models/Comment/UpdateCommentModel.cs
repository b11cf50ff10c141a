/*
 * Carries the identifier of an existing comment together with its new text and score for an
 * update.
 */
namespace Quabetor.HttpRequest.Models.Comment
{
    public class UpdateCommentModel
    {
        public string CommentId
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public int Score
        {
            get;
            set;
        }
    }
}
