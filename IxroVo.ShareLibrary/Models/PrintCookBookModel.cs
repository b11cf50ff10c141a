/*
 * Holds one printed cookbook row: a date, a weekday label and the text of each of five meals, all
 * as ready-made strings.
 */
namespace IxroVo.ShareLibrary.Models
{
    public class PrintCookBookModel
    {
        public string CookBookDate { get; set; }
        public string CookBookWeek { get; set; }
        public string Breakfast { get; set; }
        public string LightBreakfast { get; set; }
        public string Lunch { get; set; }
        public string Snack { get; set; }
        public string Dinner { get; set; }
    }
}
