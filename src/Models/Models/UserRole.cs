/*
 * Links a user to a role by ids, apart from User.RoleId.
 */
namespace Models.Models
{
    public class UserRole
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int RoleId { get; set; }
    }
}
