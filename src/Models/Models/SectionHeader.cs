/*
 * A section row holding the ids of its institution, course and status, each resolved through its
 * own table.
 */
namespace Models.Models
{
    public class SectionHeader
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public int InstitutionId { get; set; }
        public int CourseId { get; set; }
        public int StatusId { get; set; }
    }
}
