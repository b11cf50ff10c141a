/*
 * Holds one statistics point for a class: a date, an item name and an integer count.
 */
using System;

namespace Quabetor.HttpRequest.Models.HomePage
{
    public class ClassStatisticsModel
    {
        public DateTime ItemDate
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public int ItemNum
        {
            get;
            set;
        }
    }
}
