/*
 * Topic storage: the generic operations plus topic listings by subject, by course and by section.
 */
using Models.Models;
using System.Threading.Tasks;

namespace Services.Interfaces
{
    public interface ITopic : IGenericCRUD<Topic>
    {
        Task<object> getTopicsBySubjectId(int subjectId);
        Task<object> getTopicsByCourseId(int courseId);
        Task<object> getTopicsBySectionId(int sectionId);
    }
}
