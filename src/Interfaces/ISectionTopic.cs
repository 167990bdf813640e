/*
 * Storage for section-topic links, with the five generic operations only.
 */
using Models.Models;

namespace Services.Interfaces
{
    public interface ISectionTopic : IGenericCRUD<SectionTopic>
    {
    }
}
