/*
 * Provides SectionTopic data access solely through members inherited from
 * GenericCRUD<SectionTopic>, adding no queries of its own beyond handing it the context.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using Models.ViewModels;
using Services.Common;
using Services.Interfaces;

namespace Services.Repositories
{
    public class SectionTopicRepo : GenericCRUD<SectionTopic>, ISectionTopic
    {
        private readonly AppDBContext _db;
        public SectionTopicRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }
    }
}
