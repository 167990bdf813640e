/*
 * Reads topics by subject, degree or section, wrapping each list in Success inside a Task<object>
 * that callers must type-check. Degree and section lookups first fetch linking ids, then filter
 * Topic by them.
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
    public class TopicRepo : GenericCRUD<Topic>, ITopic
    {
        private readonly AppDBContext _db;
        public TopicRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }

        public async Task<object> getTopicsBySubjectId(int subjectId)
        {
            try
            {
                // Projects the subject's topics into view models; an unknown subjectId gives an
                // empty Success list.
                var list = await _db.Topic.Where(t => t.SubjectId == subjectId).Select(t => new TopicViewModel
                {
                    Id = t.Id,
                    Name = t.Name,
                    Description = t.Description,
                    ImageUrl = t.ImageUrl,
                    SubjectId = t.SubjectId,
                    FileId = t.FileId,
                }).ToListAsync();
                foreach (var topic in list)
                {
                    // Runs one extra query per topic, so three topics cost three lookups; FileObj
                    // stays null when no File row has that id.
                    topic.FileObj = await _db.File.FirstOrDefaultAsync(x => x.Id == topic.FileId);
                }
                return new Success<List<TopicViewModel>>(list);
            }
            catch (Exception ex)
            {
                // Reports the inner exception's message when present, otherwise the outer one, as
                // Failure<string>.
                if (ex.InnerException != null)
                    return new Failure<string>(ex.InnerException.Message);
                else
                    return new Failure<string>(ex.Message);
            }
        }

        public async Task<object> getTopicsByCourseId(int courseId)
        {
            // courseId is matched against DegreeId; with no try/catch here, database errors reach
            // the caller.
            var subjectIds = _db.SubjectDegree
                .Where(s => s.DegreeId == courseId)
                .Select(s => s.SubjectId)
                .ToList();

            // Contains on the local id list filters Topic; no ids gives an empty Success.
            var list = await _db.Topic.Where(t => subjectIds.Contains(t.SubjectId)).ToListAsync();
            return new Success<List<Topic>>(list);
        }

        public async Task<object> getTopicsBySectionId(int sectionId)
        {
            // Same two-step pattern keyed by SectionId; a topic linked twice still appears once,
            // because Topic is filtered, not joined.
            var topicIds = _db.SectionTopic
                .Where(s => s.SectionId == sectionId)
                .Select(st => st.TopicId)
                .ToList();
            var list = await _db.Topic.Where(t => topicIds.Contains(t.Id)).ToListAsync();
            return new Success<List<Topic>>(list);
        }
    }
}
