/*
 * Section storage: the generic operations plus listings by user and by institution, and of one
 * section's students.
 */
using Models.Models;
using System.Threading.Tasks;

namespace Services.Interfaces
{
    public interface ISectionHeader : IGenericCRUD<SectionHeader>
    {
        Task<object> getSectionsByUser(int userId);
        Task<object> getSectionsByInstitution(int institutionId);
        Task<object> getStudentsBySectionId(int sectionId);
    }
}
