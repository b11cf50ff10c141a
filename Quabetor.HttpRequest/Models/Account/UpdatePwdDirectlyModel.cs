/*
 * Holds a user id, a code id with its code, and a password for a direct password update.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public class UpdatePwdDirectlyModel
    {
        public string UserId { get; set; }
        public string CodeId { get; set; }
        public string Code { get; set; }
        public string Password { get; set; }
    }
}
