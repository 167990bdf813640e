/*
 * A user-institution link id together with the whole User and Institution rows.
 */
using Models.Models;

namespace Models.ViewModels
{
    public class UserInstituionViewModel
    {
        public int id { get; set; }
        public User user { get; set; }
        public Institution institution { get; set; }
    }
}
