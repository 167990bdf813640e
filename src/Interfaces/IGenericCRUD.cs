/*
 * The five storage operations that every repository offers, each returning a boxed Success or
 * Failure.
 */
using System.Threading.Tasks;

namespace Services.Interfaces
{
    public interface IGenericCRUD<T> where T : class
    {
        Task<object> getAll();
        Task<object> getById(int id);
        Task<object> create(T entity);
        Task<object> update(T entity);
        Task<object> delete(int id);
    }
}
