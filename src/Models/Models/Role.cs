/*
 * A role row that holds only its key, referenced by users.
 */
namespace Models.Models
{
    public class Role
    {
        public int Id { get; set; }
    }
}
