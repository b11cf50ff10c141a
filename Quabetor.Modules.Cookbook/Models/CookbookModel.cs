/*
 * Holds one meal slot of a cookbook day: its date, its order and name, a grade id, and the dishes
 * in that meal as DicModel entries that UCEditCookbookViewModel adds and removes.
 */
using System;
using System.Collections.ObjectModel;
using Quabetor.HttpRequest.Models;
using GalaSoft.MvvmLight;

namespace Quabetor.Modules.Cookbook.Models
{
    public class CookbookModel : ViewModelBase
    {
        private DateTime cookDate;

        public DateTime CookDate
        {
            get { return cookDate; }
            set { cookDate = value; }
        }

        private ObservableCollection<DicModel> foodList;

        /// <summary>
        /// The list is created on first read and has no setter, so the view and every caller share
        /// one collection for the object's whole life.
        /// </summary>
        public ObservableCollection<DicModel> FoodList
        {
            get
            {
                if (foodList == null)
                {
                    foodList = new ObservableCollection<DicModel>();
                }
                return foodList;
            }
        }
        /// <summary>
        /// UCEditCookbookViewModel maps 1 to 5 onto a sort column and sends this value as CookType.
        /// </summary>
        public int TypeOrder { get; set; }
        public string TypeName { get; set; }
        public string GradeId { get; set; }
    }
}
