/*
 * Carries one cookbook entry to add: which food, on which date, under which CookType string, for
 * which grade and by which adding user.
 */
using System;

namespace Quabetor.HttpRequest.Models.CookBook
{
    public class AddCookbookModel
    {
        public string Id
        {
            get;
            set;
        }

        public string FoodId
        {
            get;
            set;
        }


        /// <summary>
        /// A full DateTime, so any time part is carried along with the date.
        /// </summary>
        public DateTime CookDate
        {
            get;
            set;
        }


        public string CookType
        {
            get;
            set;
        }


        public string GradeId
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
