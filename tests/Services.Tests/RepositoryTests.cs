/*
 * Runs each repository and MyMqttTopic against a fresh seeded TestDb and checks both result types
 * and values. Results are unwrapped with Assert.IsType because every method returns object, so
 * returning Success where Failure is expected fails the test just as a wrong value does. Many
 * steps use a new context, so reads come from the database and not from rows an earlier context
 * still tracks.
 */
using Models.Common;
using Models.Models;
using Models.ViewModels;
using Services.Common;
using Services.MQTT;
using Services.Repositories;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Services.Tests
{
    public class RepositoryTests
    {
        [Fact]
        public async Task Storage_CreateReadUpdateDeleteThroughRepository()
        {
            using var testDb = new TestDb();
            // The created subject gets Id 3, after the two seeded subjects, and its key is read
            // back from the returned entity.
            Subject created = Assert.IsType<Success<Subject>>(await new SubjectRepo(testDb.NewContext()).create(new Subject { Name = "History" })).Result;
            // The update runs on a detached entity in a new context, so EF writes the whole row by
            // its key.
            Assert.IsType<Success<Subject>>(await new SubjectRepo(testDb.NewContext()).update(new Subject { Id = created.Id, Name = "World history" }));

            var repo = new SubjectRepo(testDb.NewContext());
            Assert.Equal("World history", Assert.IsType<Success<Subject>>(await repo.getById(created.Id)).Result.Name);
            // The seeded Math and Art come before the renamed row; here SQLite returns this
            // unordered query in key order.
            Assert.Equal(new[] { "Math", "Art", "World history" }, Assert.IsType<Success<List<Subject>>>(await repo.getAll()).Result.Select(s => s.Name));
            Assert.IsType<Success<Subject>>(await repo.delete(created.Id));
            // A deleted id reads back as Success with a null Result, not as Failure.
            Assert.Null(Assert.IsType<Success<Subject>>(await new SubjectRepo(testDb.NewContext()).getById(created.Id)).Result);
        }

        [Fact]
        public async Task Storage_ErrorsGiveFailureWithTheDatabaseMessage()
        {
            using var testDb = new TestDb();
            // Status 1 is already seeded, so the insert breaks key uniqueness and the message
            // comes from SQLite.
            Assert.Contains("UNIQUE constraint failed", Assert.IsType<Failure<string>>(await new StatusRepo(testDb.NewContext()).create(new Status { Id = 1 })).Message);
            // Section topic 99 does not exist, so the delete returns Failure.
            Assert.IsType<Failure<string>>(await new SectionTopicRepo(testDb.NewContext()).delete(99));
        }

        [Fact]
        public async Task SectionHeaderRepo_ListsSectionsAndStudents()
        {
            using var testDb = new TestDb();
            var repo = new SectionHeaderRepo(testDb.NewContext());

            // User 1 has UserSection rows for sections 1 and 2, yet only one section is expected:
            // Id 1, with its course, subject name and status text filled in.
            CourseSectionByUserViewModel section = Assert.Single(Assert.IsType<Success<List<CourseSectionByUserViewModel>>>(await repo.getSectionsByUser(1)).Result);
            Assert.Equal(1, section.Id);
            Assert.Equal("Algebra", section.Course.Name);
            Assert.Equal("Math", section.Course.SubjectDesc);
            Assert.Equal("Active", section.Status);

            var ofInstitution = Assert.IsType<Success<List<CourseSectionByUserViewModel>>>(await repo.getSectionsByInstitution(1)).Result;
            // Institution 1 has sections 1 and 2, whose statuses 1 and 2 read Active and Closed.
            Assert.Equal(new[] { "Active", "Closed" }, ofInstitution.Select(s => s.Status));

            // Two users link to section 1, yet a single student is expected.
            SectionStudentViewModel student = Assert.Single(Assert.IsType<Success<List<SectionStudentViewModel>>>(await repo.getStudentsBySectionId(1)).Result);
            Assert.Equal("Ana", student.FirstName);

            // A section whose status is gone fails the whole list.
            using (var db = testDb.NewContext())
            {
                // Removing status 2 leaves section 2 pointing at no status.
                db.Status.Remove(db.Status.Find(2));
                db.SaveChanges();
            }
            // The result type here is Failed from Models.Common, not Failure from Services.Common.
            Assert.IsType<Failed<string>>(await new SectionHeaderRepo(testDb.NewContext()).getSectionsByInstitution(1));
        }

        [Fact]
        public async Task TopicRepo_FindsTopicsBySubjectCourseAndSection()
        {
            using var testDb = new TestDb();
            var repo = new TopicRepo(testDb.NewContext());

            // Subject 1 owns the topic Sums, whose FileId 1 matches the seeded file, so FileObj is
            // filled.
            TopicViewModel bySubject = Assert.Single(Assert.IsType<Success<List<TopicViewModel>>>(await repo.getTopicsBySubjectId(1)).Result);
            Assert.Equal("Sums", bySubject.Name);
            Assert.Equal(1, bySubject.FileObj.Id);
            // Subject 2's topic has FileId 9 with no file row, which gives a null FileObj instead
            // of an error.
            Assert.Null(Assert.Single(Assert.IsType<Success<List<TopicViewModel>>>(await repo.getTopicsBySubjectId(2)).Result).FileObj);

            // Course id 7 matches only the SubjectDegree row with DegreeId 7, whose subject 2 owns
            // the Colour topic; this list holds Topic, not TopicViewModel.
            Assert.Equal("Colour", Assert.Single(Assert.IsType<Success<List<Topic>>>(await repo.getTopicsByCourseId(7)).Result).Name);
            // Two SectionTopic rows link section 1 to topic 1, and a single topic is expected.
            Assert.Equal("Sums", Assert.Single(Assert.IsType<Success<List<Topic>>>(await repo.getTopicsBySectionId(1)).Result).Name);
        }

        [Fact]
        public async Task UserInstitutionAndUserSectionRepos_JoinTheirRows()
        {
            using var testDb = new TestDb();
            var repo = new UserInstitutionRepo(testDb.NewContext());

            var all = Assert.IsType<Success<List<UserInstituionViewModel>>>(await repo.getAllUserInstitution()).Result;
            // Each string joins the link id, the user and the institution; sorting makes the check
            // independent of row order.
            Assert.Equal(new[] { "1 Ana 1", "2 Bob 2" }, all.Select(x => $"{x.id} {x.user.FirstName} {x.institution.Id}").OrderBy(x => x));
            UserInstituionViewModel one = Assert.IsType<Success<UserInstituionViewModel>>(await repo.getUserInstitutionByID(2)).Result;
            Assert.Equal("Bob", one.user.FirstName);
            Assert.Equal(2, one.institution.Id);

            // This method returns the base OperationResultWithObject<object>, not Success, so that
            // exact type is asserted.
            var sections = Assert.IsType<OperationResultWithObject<object>>(await new UserSectionRepo(testDb.NewContext()).getAllUserSections()).Result;
            // One entry for each of the three seeded UserSection rows.
            Assert.Equal(3, ((IList)sections).Count);
        }

        [Fact]
        public async Task MyMqttTopic_BuildsTopicKeys()
        {
            using var testDb = new TestDb();
            var topic = new MyMqttTopic(testDb.NewContext());

            // Keys read institution_entity_verb: user 1 is linked to institution 1, so its row
            // goes out on 1_User_PUT.
            DictionaryOwn ofUser = Assert.Single(await topic.getTopicByUserId(1, "PUT"));
            Assert.Equal("1_User_PUT", ofUser.Key);
            Assert.Equal("Ana", ((User)ofUser.Value).FirstName);
            // User 2 belongs to institution 2, and the UserRole passed in supplies the entity part
            // of the key.
            Assert.Equal("2_UserRole_POST", Assert.Single(await topic.getTopicByUserId(2, "POST", new UserRole())).Key);

            // Section 1 is in institution 1; section 3, which no UserSection row names, gives
            // null.
            Assert.Equal("1_UserSection_POST", (await topic.getTopicBySectionId(1, "POST", null)).Key);
            Assert.Null(await topic.getTopicBySectionId(3, "POST", null));
            // UserSection 3 links to section 1, whose institution 1 leads the key.
            Assert.Equal("1_UserSection_DELETE", (await topic.getDeleteTopicById(3)).Key);
            // Section 3 belongs to institution 2, so the key starts with 2.
            Assert.Equal("2_SectionHeader_DELETE", (await topic.getDeleteTopicBySectionId(3)).Key);

            // Keys for a whole entity type are built once per institution, here institutions 1 and
            // 2.
            Assert.Equal(new[] { "1_Course_PUT", "2_Course_PUT" }, (await topic.createTopicForEntity(new Course(), "PUT")).Select(t => t.Key));
            var deletes = await topic.createDeleteTopicForEntity<Course>(5, "DELETE");
            Assert.Equal(new[] { "1_Course_DELETE", "2_Course_DELETE" }, deletes.Select(t => t.Key));
            // Each delete key carries the deleted id, 5, as its value.
            Assert.All(deletes, t => Assert.Equal(5, t.Value));
        }
    }
}
