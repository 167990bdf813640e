/*
 * A topic's fields plus FileObj, the File row named by FileId, which stays null when no such row
 * exists.
 */
using Models.Models;

namespace Models.ViewModels
{
    public class TopicViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public int SubjectId { get; set; }
        public int FileId { get; set; }
        public File FileObj { get; set; }
    }
}
