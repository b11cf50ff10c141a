/*
 * Groups the foods listed under one meal type on one date for one grade, with TypeOrder as an
 * integer for ordering types. FoodList holds DicModel items and is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.CookBook
{
    public class FoodDayTypeModel
    {
        public DateTime CookDate
        {
            get;
            set;
        }

        public string TypeId
        {
            get;
            set;
        }

        public string TypeName
        {
            get;
            set;
        }

        public int TypeOrder
        {
            get;
            set;
        }

        public string GradeId
        {
            get;
            set;
        }

        public List<DicModel> FoodList
        {
            get;
            set;
        }
    }
}
