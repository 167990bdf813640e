/*
 * An institution row that holds only its key; other rows point to it.
 */
namespace Models.Models
{
    public class Institution
    {
        public int Id { get; set; }
    }
}
