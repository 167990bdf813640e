/*
 * User-institution storage plus listings that return each link with its user and institution.
 */
using Models.Models;
using System.Threading.Tasks;

namespace Services.Interfaces
{
    public interface IUserInstitution : IGenericCRUD<UserInstitution>
    {
        Task<object> getAllUserInstitution();
        Task<object> getUserInstitutionByID(int id);
    }
}
