/*
 * A course row, linked to its subject through SubjectId.
 */
namespace Models.Models
{
    public class Course
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SubjectId { get; set; }
    }
}
