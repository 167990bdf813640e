/*
 * Links a section to a topic; nothing stops the same pair appearing twice.
 */
namespace Models.Models
{
    public class SectionTopic
    {
        public int Id { get; set; }
        public int SectionId { get; set; }
        public int TopicId { get; set; }
    }
}
