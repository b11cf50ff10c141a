/*
 * Names a course to copy, along with a school id and an adder id.
 */
namespace Quabetor.HttpRequest.Models.Courseware
{
    public class CopyModel
    {
        public string CourseId { get; set; }
        public string SchoolId { get; set; }
        public string AdderId { get; set; }
    }
}
