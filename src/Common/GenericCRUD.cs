/*
 * Wraps Entity Framework Core calls on one context in try/catch, so storage errors come back as
 * values instead of exceptions. Set<T>() picks the table by type, so T must be an entity that
 * AppDBContext maps. Every method returns Task<object>, so callers learn the outcome by checking
 * the runtime type of the result. Each write saves at once, with one SaveChangesAsync per call.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Services.Common
{
    /// <summary>
    /// The storage operations shared by every repository. Each returns Success with the entity or
    /// the list, or Failure with the error message.
    /// </summary>
    public class GenericCRUD<T> : IGenericCRUD<T> where T : class
    {
        private readonly AppDBContext _db;

        public GenericCRUD(AppDBContext db)
        {
            _db = db;
        }

        public async Task<object> getAll()
        {
            try
            {
                return new Success<List<T>>(await _db.Set<T>().ToListAsync());
            }
            catch (Exception ex)
            {
                return failure(ex);
            }
        }

        public async Task<object> getById(int id)
        {
            try
            {
                // FindAsync gives null for an unknown id, so a missing row comes back as Success
                // with a null Result, not as Failure.
                return new Success<T>(await _db.Set<T>().FindAsync(id));
            }
            catch (Exception ex)
            {
                return failure(ex);
            }
        }

        public async Task<object> create(T entity)
        {
            try
            {
                _db.Set<T>().Add(entity);
                // Saving writes a store-generated Id back into entity, so the Success result
                // carries the new key.
                await _db.SaveChangesAsync();
                return new Success<T>(entity);
            }
            catch (Exception ex)
            {
                return failure(ex);
            }
        }

        public async Task<object> update(T entity)
        {
            try
            {
                // Update marks every property as modified, so a property left unset on a detached
                // entity overwrites the stored value.
                _db.Set<T>().Update(entity);
                await _db.SaveChangesAsync();
                return new Success<T>(entity);
            }
            catch (Exception ex)
            {
                return failure(ex);
            }
        }

        public async Task<object> delete(int id)
        {
            try
            {
                T entity = await _db.Set<T>().FindAsync(id);
                // For an unknown id, entity is null and Remove throws, so deleting a missing row
                // gives Failure.
                _db.Set<T>().Remove(entity);
                await _db.SaveChangesAsync();
                return new Success<T>(entity);
            }
            catch (Exception ex)
            {
                return failure(ex);
            }
        }

        /// <summary>
        /// The inner exception's message when present, which for EF Core is the database's own text
        /// </summary>
        private static Failure<string> failure(Exception ex)
        {
            // Example: a duplicate key in SQLite surfaces as an outer update exception whose inner
            // message contains "UNIQUE constraint failed".
            return new Failure<string>(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
}
