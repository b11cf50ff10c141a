/*
 * Holds the result of sending an SMS code: its code id and an E_PhoneCode_Send status.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public class PhoneCodeModel
    {
        public string CodeId { get; set; }

        /// <summary>
        /// 短信发送状态
        /// </summary>
        public E_PhoneCode_Send SendStatus { get; set; }
    }
}
