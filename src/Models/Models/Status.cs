/*
 * A status row whose Description becomes the Status text in section views.
 */
namespace Models.Models
{
    public class Status
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
