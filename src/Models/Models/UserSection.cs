/*
 * Links a user to a section; the User navigation gives the UserId foreign key.
 */
namespace Models.Models
{
    public class UserSection
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SectionId { get; set; }
        public User User { get; set; }
    }
}
