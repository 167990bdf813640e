/*
 * A file row that holds only its key, which topics reference.
 */
namespace Models.Models
{
    public class File
    {
        public int Id { get; set; }
    }
}
