/*
 * Maps each entity class to a table through its DbSet. GenericCRUD reaches tables by type through
 * Set<T>(), so only types listed here can be stored. Each type has an int Id, which EF Core takes
 * as the key by convention and fills on insert when left at 0.
 */
using Microsoft.EntityFrameworkCore;
using Models.Models;

namespace Models
{
    public class AppDBContext : DbContext
    {
        public AppDBContext(DbContextOptions<AppDBContext> options) : base(options)
        {
        }

        public DbSet<Role> Role { get; set; }
        public DbSet<Subject> Subject { get; set; }
        public DbSet<Course> Course { get; set; }
        public DbSet<SectionHeader> SectionHeader { get; set; }
        public DbSet<UserInstitution> UserInstitution { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<UserRole> UserRole { get; set; }
        /// <summary>
        /// The User navigation on UserSection gives this table a foreign key from UserId to User.
        /// </summary>
        public DbSet<UserSection> UserSection { get; set; }
        public DbSet<Topic> Topic { get; set; }
        public DbSet<SectionTopic> SectionTopic { get; set; }
        public DbSet<File> File { get; set; }
        public DbSet<Exercise> Exercise { get; set; }
        public DbSet<Status> Status { get; set; }
        public DbSet<Institution> Institution { get; set; }
        public DbSet<SubjectDegree> SubjectDegree { get; set; }
    }
}
