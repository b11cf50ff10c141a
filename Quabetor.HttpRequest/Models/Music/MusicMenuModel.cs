/*
 * Represents a music menu in a list bound to a view. MenuName and Des raise property changes
 * through the MvvmLight base class on every assignment, so renaming or redescribing a menu in
 * place updates the view. MenuId and AdderId do not notify.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.Music
{
    public class MusicMenuModel : ViewModelBase
    {
        public string MenuId
        {
            get;
            set;
        }


        private string menuName;
        public string MenuName
        {
            get
            {
                return menuName;
            }
            set
            {
                menuName = value;
                RaisePropertyChanged("MenuName");
            }
        }


        private string des;
        public string Des
        {
            get
            {
                return des;
            }
            set
            {
                des = value;
                RaisePropertyChanged("Des");
            }
        }


        public string AdderId
        {
            get;
            set;
        }
    }
}
