/*
 * Reads UserInstitution links together with the full User and Institution rows they point at,
 * producing UserInstituionViewModel objects wrapped in Success, or Failure<string> carrying the
 * exception message when the query throws.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using Models.ViewModels;
using Services.Common;
using Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Services.Repositories
{
    public class UserInstitutionRepo : GenericCRUD<UserInstitution>, IUserInstitution
    {
        private readonly AppDBContext _db;
        public UserInstitutionRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }

        public async Task<object> getAllUserInstitution()
        {
            try
            {
                // Both joins are inner joins: a link whose UserId or InstitutionId has no matching
                // row is left out of the result rather than returned with a null side.
                var institutions = await _db.UserInstitution
                    .Join(_db.User, t0 => t0.UserId, t1 => t1.Id, (t0, t1) => new { t0, t1 })
                    .Join(_db.Institution, pair => pair.t0.InstitutionId, t2 => t2.Id, (pair, t2) => new UserInstituionViewModel
                {
                    id = pair.t0.Id,
                    user = pair.t1,
                    institution = t2,
                }).ToListAsync();

                return new Success<List<UserInstituionViewModel>>(institutions);
            }
            catch (Exception ex)
            {
                // Only the outer exception message is kept here, unlike TopicRepo, which prefers
                // the inner one.
                return new Failure<string>(ex.Message);
            }
        }

        public async Task<object> getUserInstitutionByID(int id)
        {
            try
            {
                // Filters by link id before joining; when nothing matches, or a join drops the
                // row, FirstOrDefaultAsync yields null and Success wraps that null.
                UserInstituionViewModel institution = await _db.UserInstitution
                    .Where(ui => ui.Id == id)
                    .Join(_db.User, t0 => t0.UserId, t1 => t1.Id, (t0, t1) => new { t0, t1 })
                    .Join(_db.Institution, pair => pair.t0.InstitutionId, t2 => t2.Id, (pair, t2) => new UserInstituionViewModel
                {
                    id = pair.t0.Id,
                    user = pair.t1,
                    institution = t2
                }).FirstOrDefaultAsync();
                return new Success<UserInstituionViewModel>(institution);
            }
            catch (Exception ex)
            {
                return new Failure<string>(ex.Message);
            }
        }
    }
}
