/*
 * The constructor opens one connection, builds the schema from AppDBContext and seeds rows with
 * fixed ids. NewContext hands out contexts over that same connection, so every context in a test
 * sees the same data. Dispose closes the connection, which discards all of it.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Models;
using Models.Models;
using System;

namespace Services.Tests
{
    /// <summary>
    /// A SQLite in-memory database kept open for one test, with the schema and a small institution
    /// stored in it.
    /// </summary>
    public sealed class TestDb : IDisposable
    {
        public SqliteConnection Connection { get; } = new SqliteConnection("Data Source=:memory:");

        public TestDb()
        {
            // An in-memory SQLite database exists only while a connection to it is open, so the
            // connection must be opened before EnsureCreated and kept open.
            Connection.Open();
            using AppDBContext db = NewContext();
            db.Database.EnsureCreated();
            // Ids are set explicitly so tests can name rows by number; status 2 is the one a test
            // later removes.
            db.Status.AddRange(new Status { Id = 1, Description = "Active" }, new Status { Id = 2, Description = "Closed" });
            db.Subject.AddRange(new Subject { Id = 1, Name = "Math" }, new Subject { Id = 2, Name = "Art" });
            db.Course.Add(new Course { Id = 1, Name = "Algebra", Description = "Basics", SubjectId = 1 });
            db.Institution.AddRange(new Institution { Id = 1 }, new Institution { Id = 2 });
            // Institution 1 gets sections 1 and 2; institution 2 gets only section 3.
            db.SectionHeader.AddRange(
                new SectionHeader { Id = 1, Name = "A", InstitutionId = 1, CourseId = 1, StatusId = 1 },
                new SectionHeader { Id = 2, Name = "B", InstitutionId = 1, CourseId = 1, StatusId = 2 },
                new SectionHeader { Id = 3, Name = "C", InstitutionId = 2, CourseId = 1, StatusId = 1 });
            // User 1's RoleId 3 has a Role row; user 2's RoleId 2 has none.
            db.User.AddRange(new User { Id = 1, RoleId = 3, FirstName = "Ana" }, new User { Id = 2, RoleId = 2, FirstName = "Bob" });
            // No UserSection row names section 3.
            db.UserSection.AddRange(
                new UserSection { Id = 1, UserId = 1, SectionId = 1 },
                new UserSection { Id = 2, UserId = 1, SectionId = 2 },
                new UserSection { Id = 3, UserId = 2, SectionId = 1 });
            db.UserInstitution.AddRange(new UserInstitution { Id = 1, UserId = 1, InstitutionId = 1 }, new UserInstitution { Id = 2, UserId = 2, InstitutionId = 2 });
            db.Role.Add(new Role { Id = 3 });
            db.UserRole.Add(new UserRole { Id = 1, UserId = 1, RoleId = 3 });
            db.File.Add(new File { Id = 1 });
            // Topic 2's FileId 9 matches no File row.
            db.Topic.AddRange(
                new Topic { Id = 1, Name = "Sums", SubjectId = 1, FileId = 1 },
                new Topic { Id = 2, Name = "Colour", SubjectId = 2, FileId = 9 });
            // DegreeId 7 is the value that the course lookup test passes.
            db.SubjectDegree.Add(new SubjectDegree { Id = 1, SubjectId = 2, DegreeId = 7 });
            // Both rows link section 1 to topic 1, forming a duplicate pair.
            db.SectionTopic.AddRange(new SectionTopic { Id = 1, SectionId = 1, TopicId = 1 }, new SectionTopic { Id = 2, SectionId = 1, TopicId = 1 });
            db.Exercise.Add(new Exercise { Id = 1 });
            // A single SaveChanges inserts the whole seed.
            db.SaveChanges();
        }

        public AppDBContext NewContext()
        {
            // Each call builds new options on the shared connection; the caller owns and disposes
            // the context.
            return new AppDBContext(new DbContextOptionsBuilder<AppDBContext>().UseSqlite(Connection).Options);
        }

        public void Dispose()
        {
            // Closing the connection discards the in-memory database.
            Connection.Dispose();
        }
    }
}
