/*
 * Carries an uploaded music item to add: its id, name, type string, school id, path, an integer
 * MusicSize and an integer TotalSecond.
 */
namespace Quabetor.HttpRequest.Models.Music
{
    public class AddMusicModel
    {
        public string MusicId
        {
            get;
            set;
        }


        public string MusicName
        {
            get;
            set;
        }


        public string MusicType
        {
            get;
            set;
        }


        public string SchoolId
        {
            get;
            set;
        }


        public string MusicPath
        {
            get;
            set;
        }


        /// <summary>
        /// An int, so a size beyond int.MaxValue cannot be represented.
        /// </summary>
        public int MusicSize
        {
            get;
            set;
        }


        public int TotalSecond
        {
            get;
            set;
        }
    }
}
