/*
 * A subject row; courses and topics point to it by SubjectId.
 */
namespace Models.Models
{
    public class Subject
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
