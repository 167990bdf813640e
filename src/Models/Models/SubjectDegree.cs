/*
 * Links a subject to a DegreeId; AppDBContext maps no degree table.
 */
namespace Models.Models
{
    public class SubjectDegree
    {
        public int Id { get; set; }
        public int SubjectId { get; set; }
        public int DegreeId { get; set; }
    }
}
