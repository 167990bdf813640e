/*
 * Builds MQTT topic pairs as DictionaryOwn entries. Each key starts with an institution id, then
 * an entity or table name, then a method string, and each value holds the payload. The data comes
 * from the EF Core context passed to the constructor. User topics read user-institution links,
 * section topics join user sections to section headers, and the entity methods cover every
 * institution. Single-topic methods return null when no row matches, while list methods return an
 * empty list.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Services.MQTT
{
    public class MyMqttTopic
    {
        private readonly AppDBContext _db;

        public MyMqttTopic(AppDBContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Joins each UserInstitution row of the user to its User and emits
        /// "{InstitutionId}_User_{method}" with that User as value. For example, user 5 linked to
        /// institutions 1 and 3 with method "PUT" gives "1_User_PUT" and "3_User_PUT". A user with
        /// no links gives an empty list.
        /// </summary>
        public async Task<List<DictionaryOwn>> getTopicByUserId(int id, string method)
        {
            List<DictionaryOwn> topics = new List<DictionaryOwn>();
            foreach (var institution in await _db.UserInstitution
                .Join(_db.User,
                    t0 => t0.UserId,
                    t1 => t1.Id,
                    (t0, t1) => new { t0, t1 }
                    )
                .Where(joined => joined.t0.UserId == id)
                .Select(joined => new
                {
                    InstitutionId = joined.t0.InstitutionId,
                    User = joined.t1
                })
                .ToListAsync())
            {
                topics.Add(new DictionaryOwn()
                {
                    Key = string.Format("{0}_User_{1}", institution.InstitutionId, method),
                    Value = institution.User
                });
            }
            return topics;
        }

        /// <summary>
        /// This overload skips the User join and takes the middle key part from the class name of
        /// T. With T = SectionHeader, institution 2 and method "ADD", the key is
        /// "2_SectionHeader_ADD". Every entry carries the same entity instance.
        /// </summary>
        public async Task<List<DictionaryOwn>> getTopicByUserId<T>(int userId, string method, T entity) where T : class
        {
            List<DictionaryOwn> topics = await _db.UserInstitution.Where(t0 => t0.UserId == userId)
                .Select(t0 => new DictionaryOwn()
                {
                    Key = string.Format("{0}_{1}_{2}",
                    t0.InstitutionId,
                    typeof(T).Name,
                    method),
                    Value = entity
                })
                .ToListAsync();

            return topics;
        }

        /// <summary>
        /// All UserSection rows of one section join the same header and so build the same key,
        /// which is why only the first is taken. The result is null when the section has no
        /// UserSection rows.
        /// </summary>
        public async Task<DictionaryOwn> getTopicBySectionId(int sectionId, string method, object entity)
        {
            return await _db.UserSection
                .Join(_db.SectionHeader,
                    t0 => t0.SectionId,
                    t1 => t1.Id,
                    (t0, t1) => new { t0, t1 }
                    )
                .Where(joined => joined.t0.SectionId == sectionId)
                .Select(joined => new DictionaryOwn()
                {
                    Key = string.Format("{0}_UserSection_{1}",
                    joined.t1.InstitutionId,
                    method),
                    Value = entity
                })
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Here id is the UserSection row's own id, not a section id, and that id alone is the
        /// payload. The method is fixed to DELETE.
        /// </summary>
        public async Task<DictionaryOwn> getDeleteTopicById(int id)
        {
            return await _db.UserSection
                .Join(_db.SectionHeader,
                    t0 => t0.SectionId,
                    t1 => t1.Id,
                    (t0, t1) => new { t0, t1 }
                    )
                .Where(joined => joined.t0.Id == id)
                .Select(joined => new DictionaryOwn()
                {
                    Key = string.Format("{0}_UserSection_DELETE",
                    joined.t1.InstitutionId),
                    Value = id
                })
                .FirstOrDefaultAsync();
        }

        public async Task<DictionaryOwn> getDeleteTopicBySectionId(int sectionId)
        {
            // An unknown sectionId gives null, as in getDeleteTopicById.
            SectionHeader section = await _db.SectionHeader.FirstOrDefaultAsync(x => x.Id == sectionId);
            if (section == null)
            {
                return null;
            }
            return new DictionaryOwn()
            {
                Key = string.Format("{0}_SectionHeader_DELETE", section.InstitutionId),
                Value = sectionId
            };
        }

        /// <summary>
        /// Loads all institution ids first, then adds one entry per institution, each sharing the
        /// same entity. With no Institution rows the list is empty.
        /// </summary>
        public async Task<List<DictionaryOwn>> createTopicForEntity<T>(T entity, string method)
            where T : class
        {
            List<DictionaryOwn> topics = new List<DictionaryOwn>();

            foreach (int id in await _db.Institution.Select(x => x.Id)
                .ToListAsync())
            {
                topics.Add(new DictionaryOwn()
                {
                    Key = string.Format("{0}_{1}_{2}", id, typeof(T).Name, method),
                    Value = entity
                });
            }
                

            return topics;
        }

        /// <summary>
        /// Same fan-out as createTopicForEntity, but the payload is only the id.
        /// </summary>
        public async Task<List<DictionaryOwn>> createDeleteTopicForEntity<T>(int id, string method)
            where T : class
        {
            List<DictionaryOwn> topics = new List<DictionaryOwn>();

            // The institution ids are read from the database on every call, so the fan-out follows
            // the current Institution table.
            foreach (int institutionId in await _db.Institution.Select(c => c.Id)
                .ToListAsync())
            {
                topics.Add(new DictionaryOwn()
                {
                    Key = string.Format("{0}_{1}_{2}", institutionId, typeof(T).Name, method),
                    Value = id
                });
            }


            return topics;
        }
    }
}
