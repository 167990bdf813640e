/*
 * An exercise row that holds only its key, Id.
 */
namespace Models.Models
{
    public class Exercise
    {
        public int Id { get; set; }
    }
}
