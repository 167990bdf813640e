/*
 * User-section storage plus a listing of every user-section row.
 */
using Models.Models;
using System.Threading.Tasks;

namespace Services.Interfaces
{
    public interface IUserSection : IGenericCRUD<UserSection>
    {
        Task<object> getAllUserSections();
    }
}
