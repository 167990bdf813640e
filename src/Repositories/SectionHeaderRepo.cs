/*
 * Reads course sections and their enrolled users from the database context and returns each result
 * wrapped in a Success or Failed object typed as object, so callers must inspect the runtime type.
 * Both section queries first load flat section rows with one query, then run further queries per
 * row to fill in the course (joined with its subject) and the status description. Any exception,
 * including one thrown while filling in those details, is turned into a Failed carrying a message
 * instead of being rethrown. Basic create, read, update and delete come from GenericCRUD, which
 * gets the same context.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Common;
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
    public class SectionHeaderRepo : GenericCRUD<SectionHeader>, ISectionHeader
    {
        /// <summary>
        /// Kept alongside the base class's copy so the custom queries here use the same context
        /// instance, and so the same change tracking and connection.
        /// </summary>
        private readonly AppDBContext _db;

        public SectionHeaderRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }

        /// <summary>
        /// Returns only sections that are linked to the user through UserSection and have StatusId
        /// 1; a user linked to the same section twice gets that section twice.
        /// </summary>
        public async Task<object> getSectionsByUser(int userId)
        {
            try
            {
                var query = await (from t0 in _db.UserSection
                                   join t1 in _db.SectionHeader on t0.SectionId equals t1.Id
                                   where t0.UserId == userId && t1.StatusId == 1
                                   select new CourseSectionByUserViewModel
                                   {
                                       Id = t1.Id,
                                       Name = t1.Name,
                                       ImageUrl = t1.ImageUrl,
                                       InstitutionId = t1.InstitutionId,
                                       CourseId = t1.CourseId,
                                       StatusId = t1.StatusId
                                   }).ToListAsync();

                // Each row costs two more round trips, so 10 sections run 21 queries in all.
                foreach (var item in query)
                {
                    // The subject join is an inner join, so a course with no matching subject
                    // leaves Course null; more than one matching row makes SingleOrDefaultAsync
                    // throw, and the catch below reports that as Failed.
                    item.Course = await (from t0 in _db.Course
                                         join t1 in _db.Subject on t0.SubjectId equals t1.Id
                                         where t0.Id == item.CourseId
                                         select new CourseViewModel
                                         {
                                             Id = t0.Id,
                                             Name = t0.Name,
                                             Description = t0.Description,
                                             SubjectId = t0.SubjectId,
                                             SubjectDesc = t1.Name
                                         }).SingleOrDefaultAsync();
                    Status status = await _db.Status.SingleOrDefaultAsync(x => x.Id == item.StatusId);
                    // If no Status row matches, status is null and this line throws, so the whole
                    // call returns Failed rather than a partial list.
                    item.Status = status.Description;
                }
                return new Success<List<CourseSectionByUserViewModel>>(query);
            }
            catch (Exception ex)
            {
                // Only one level of inner exception is read: the inner message is preferred when
                // present, otherwise the outer one is used.
                return new Failed<string>(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Unlike getSectionsByUser, there is no status filter here, so sections with any StatusId
        /// are returned.
        /// </summary>
        public async Task<object> getSectionsByInstitution(int institutionId)
        {
            try
            {
                var query = await (from t0 in _db.SectionHeader
                                   where t0.InstitutionId == institutionId
                                   select new CourseSectionByUserViewModel
                                   {
                                       Id = t0.Id,
                                       Name = t0.Name,
                                       ImageUrl = t0.ImageUrl,
                                       InstitutionId = t0.InstitutionId,
                                       CourseId = t0.CourseId,
                                       StatusId = t0.StatusId
                                   }).ToListAsync();

                foreach (var item in query)
                {
                    // FirstOrDefaultAsync takes the first match when Ids repeat, but a missing
                    // status still leads to the throw at the assignment below.
                    Status status = await _db.Status.FirstOrDefaultAsync(x => x.Id == item.StatusId);
                    item.Course = await (from t0 in _db.Course
                                         join t1 in _db.Subject on t0.SubjectId equals t1.Id
                                         where t0.Id == item.CourseId
                                         select new CourseViewModel
                                         {
                                             Id = t0.Id,
                                             Name = t0.Name,
                                             Description = t0.Description,
                                             SubjectId = t0.SubjectId,
                                             SubjectDesc = t1.Name
                                         }).SingleOrDefaultAsync();
                    item.Status = status.Description;
                }

                return new Success<List<CourseSectionByUserViewModel>>(query);
            }
            catch (Exception ex)
            {
                return new Failed<string>(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// The User navigation in the filter and projection is translated into a join, so no
        /// separate query runs per student.
        /// </summary>
        public async Task<object> getStudentsBySectionId(int sectionId)
        {
            try
            {
                // Only users whose RoleId is 3 are included; other roles linked to the section are
                // left out.
                var query = await (from t in _db.UserSection
                                   where t.SectionId == sectionId && t.User.RoleId == 3
                                   select new SectionStudentViewModel
                                   {
                                       Id = t.User.Id,
                                       LastName = t.User.LastName,
                                       FirstName = t.User.FirstName,
                                       MiddleName = t.User.MiddleName,
                                       Email = t.User.Email,
                                       Address = t.User.Address
                                   }).ToListAsync();
                return new Success<List<SectionStudentViewModel>>(query);
            }
            catch (Exception ex)
            {
                return new Failed<string>(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }
    }
}
