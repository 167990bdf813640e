/*
 * Provides Status data access solely through members inherited from GenericCRUD<Status>, adding no
 * queries of its own beyond handing it the context.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using Models.ViewModels;
using Services.Common;
using Services.Interfaces;

namespace Services.Repositories
{
    public class StatusRepo : GenericCRUD<Status>, IStatus
    {
        private readonly AppDBContext _db;
        public StatusRepo(AppDBContext db) : base(db)
        {
            _db = db;
        }
    }
}
