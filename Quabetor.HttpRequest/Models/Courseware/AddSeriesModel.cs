/*
 * Holds a series id, name and description, together with a school id and a teacher id.
 */
namespace Quabetor.HttpRequest.Models.Courseware
{
    public  class AddSeriesModel
    {
        public string SeriesId { get; set; }
        public string SeriesName { get; set; }
        public string SeriesDec { get; set; }
        public string SchoolId { get; set; }
        public string TeacherId { get; set; }
    }
}
