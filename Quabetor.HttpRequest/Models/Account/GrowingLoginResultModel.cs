/*
 * Holds a login result: an E_GrowingLogin status plus the user's id, user name and true name.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public class GrowingLoginResultModel
    {
        public E_GrowingLogin LoginStatus { get; set; }
        public string TrueName { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
    }
}
