/*
 * Provides Subject data access solely through members inherited from GenericCRUD<Subject>, adding
 * no queries of its own beyond handing it the context.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using Models.ViewModels;
using Services.Common;
using Services.Interfaces;

namespace Services.Repositories
{
    public class SubjectRepo : GenericCRUD<Subject>, ISubject
    {
        private readonly AppDBContext _db;
        public SubjectRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }
    }
}
