/*
 * Subject storage, with the five generic operations and nothing more.
 */
using Models.Models;

namespace Services.Interfaces
{
    public interface ISubject : IGenericCRUD<Subject>
    {
    }
}
