/*
 * Holds the fields of a login request: the user name and password, a platform id, and the client's
 * IP, device id and name, OS name and version name.
 */
namespace Quabetor.HttpRequest.Models.Account
{
    public class LoginModel
    {
        public string UserName { get; set; }
        public string Pwd { get; set; }
        public string PlatId { get; set; }
        public string Ip { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string OSName { get; set; }
        public string VersionName { get; set; }
    }
}
