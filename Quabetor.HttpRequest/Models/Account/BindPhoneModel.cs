/*
 * Holds a user id, a phone number, and a code id with its code number, used to bind that phone to
 * the user.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public class BindPhoneModel
    {
        public string CodeId { get; set; }
        public string CodeNo { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phone { get; set; }
    }
}
