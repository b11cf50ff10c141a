/*
 * Describes one search option with an id, a display name, an integer option type, a parent id
 * string and a sort order.
 */
namespace Quabetor.HttpRequest.Models.HomePage
{
    public class SearchOptionModel
    {
        public string Id
        {
            get;
            set;
        }


        public string DisplayName
        {
            get;
            set;
        }


        public int OptionType
        {
            get;
            set;
        }


        public string ParentId
        {
            get;
            set;
        }


        public int OrderNum
        {
            get;
            set;
        }
    }
}
