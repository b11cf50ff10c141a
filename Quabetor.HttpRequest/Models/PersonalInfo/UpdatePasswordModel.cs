/*
 * Carries a password change for one user: the old password and the new one, both held as plain
 * strings in this object.
 */
namespace Quabetor.HttpRequest.Models.PersonalInfo
{
    public class UpdatePasswordModel
    {
        public string UserId
        {
            get;
            set;
        }


        /// <summary>
        /// 旧密码
        /// </summary>
        public string OldPassword
        {
            get;
            set;
        }


        /// <summary>
        /// 新密码
        /// </summary>
        public string Password
        {
            get;
            set;
        }
    }
}
