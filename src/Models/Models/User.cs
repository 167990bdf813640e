/*
 * A user row with name parts, contact fields and a RoleId; UserRole rows link roles separately.
 */
namespace Models.Models
{
    public class User
    {
        public int Id { get; set; }
        public int RoleId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
    }
}
