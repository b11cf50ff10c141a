/*
 * Describes a courseware author: id, name, head photo, and the int AuthorType and IsVerify values.
 */
namespace Quabetor.HttpRequest.Models.Courseware
{
    public class AuthorModel
    {
        public string AuthorId { get; set; }
        public int AuthorType { get; set; }
        public string AuthorName { get; set; }
        public string HeadPhoto { get; set; }
        public int IsVerify { get; set; }
    }
}
