/*
 * A section's own fields, with its course expanded and its status given as text instead of only as
 * StatusId.
 */
namespace Models.ViewModels
{
    public class CourseSectionByUserViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public int InstitutionId { get; set; }
        public int CourseId { get; set; }
        public int StatusId { get; set; }
        public CourseViewModel Course { get; set; }
        public string Status { get; set; }
    }
}
