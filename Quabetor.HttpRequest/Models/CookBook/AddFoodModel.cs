/*
 * Carries the fields to add a food item: identifier, name, icon string, the id of the adding user
 * and the school it belongs to.
 */
namespace Quabetor.HttpRequest.Models.CookBook
{
    public class AddFoodModel
    {
        public string FoodId
        {
            get;
            set;
        }


        public string FoodName
        {
            get;
            set;
        }

        public string FoodIcon
        {
            get;
            set;
        }


        public string AdderId
        {
            get;
            set;
        }


        public string SchoolId
        {
            get;
            set;
        }
    }
}
