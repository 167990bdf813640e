/*
 * A course's fields plus SubjectDesc, filled from the subject's name.
 */
namespace Models.ViewModels
{
    public class CourseViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SubjectId { get; set; }
        public string SubjectDesc { get; set; }
    }
}
