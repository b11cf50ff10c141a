/*
 * Pairs a user id with the path of that user's new photo.
 */
namespace Quabetor.HttpRequest.Models.PersonalInfo
{
    public class UpdatePersonalPhotoModel
    {
        public string UserId
        {
            get;
            set;
        }

        public string PhotoPath
        {
            get;
            set;
        }
    }
}
