/*
 * Carries a music menu to add: its id, name, a Des text and the id of the user adding it.
 */
namespace Quabetor.HttpRequest.Models.Music
{
    public class AddMusicMenu
    {
        public string Id
        {
            get;
            set;
        }


        public string MenuName
        {
            get;
            set;
        }


        public string Des
        {
            get;
            set;
        }


        public string AdderId
        {
            get;
            set;
        }
    }
}
