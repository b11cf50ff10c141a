/*
 * Holds a login reply: an E_Login status with a message, the teacher id, a token, the phone number
 * and an int flag for whether that phone is empty.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public class LoginResultModel
    {
        public E_Login LoginStatus { get; set; }
        public string Msg { get; set; }
        public string TeacherId { get; set; }
        /// <summary>
        /// 手机号码是否为空， 1 = 是，0 = 不为空
        /// </summary>
        public int IsPhoneEmpty { get; set; }
        public string PhoneNumber { get; set; }
        public string Token { get; set; }
    }
}
