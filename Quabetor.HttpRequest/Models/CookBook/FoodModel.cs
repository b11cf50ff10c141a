/*
 * Describes a food item with its name, icon, add date and six per-meal integer counts. Only
 * FoodName raises a property change through the MvvmLight base class, on every assignment. The
 * counts and other fields do not notify, so a bound view keeps the values it first read.
 */
using System;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.CookBook
{
    public class FoodModel : ViewModelBase
    {
        public string FoodId
        {
            get;
            set;
        }

        private string foodName;
        public string FoodName
        {
            get
            {
                return foodName;
            }
            set
            {
                foodName = value;
                RaisePropertyChanged("FoodName");
            }
        }

        public string FoodIcon
        {
            get;
            set;
        }

        public DateTime AddDate
        {
            get;
            set;
        }

        public int BreakfastNum
        {
            get;
            set;
        }

        public int DessertNum
        {
            get;
            set;
        }

        public int LunchNum
        {
            get;
            set;
        }

        public int SnackNum
        {
            get;
            set;
        }

        public int DinnerNum
        {
            get;
            set;
        }

        public int NightDinnerNum
        {
            get;
            set;
        }
    }
}
