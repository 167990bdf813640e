/*
 * Loads every user-section link row along with its matching user and section header, on top of the
 * generic CRUD base built on the same database context. Success comes back wrapped in a result
 * object holding the list. If the query throws, the error text comes back in a message object
 * instead.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using Services.Common;
using Services.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Services.Repositories
{
    public class UserSectionRepo : GenericCRUD<UserSection>, IUserSection
    {
        private readonly AppDBContext _db;

        public UserSectionRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }

        public async Task<object> getAllUserSections()
        {
            try
            {
                // Both joins are inner joins, so a link row whose user or section header is
                // missing is dropped. Each item keeps only the link Id plus the two full entities.
                var list = await _db.UserSection
                .Join(
                _db.User,
                t0 => t0.UserId,
                t1 => t1.Id,
                (t0, t1) => new
                {
                    t0,
                    t1
                }
                )
                .Join(
                _db.SectionHeader,
                pair => pair.t0.SectionId,
                t2 => t2.Id,
                (pair, t2) => new
                {
                    Id = pair.t0.Id,
                    UserObject = pair.t1,
                    SectionObject = t2
                })
                .ToListAsync();

                return new OperationResultWithObject<object>(list);
            }
            catch (Exception ex)
            {
                // Only one level of inner exception is read. The declared return type is object,
                // so either result shape can be returned.
                if (ex.InnerException != null)
                {
                    return new OperationResultSingleMessage<string>(ex.InnerException.Message);
                }
                else
                {
                    return new OperationResultSingleMessage<string>(ex.Message);
                }

            }
        }

    }
}
