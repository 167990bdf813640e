using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Services.MQTT
{
    /// <summary>
    /// Handles a sync request on topic "CHANNEL" by publishing institution data one record per
    /// message, on topics named "{institutionId}_{Entity}_POST", for example "7_Role_POST".
    /// </summary>
    public class MyMqttSynchronize
    {
        private readonly IServiceScopeFactory _scopeFactory;

        /// <summary>
        /// Each send step creates its own scope, so every step queries through a fresh AppDBContext
        /// that is disposed when the step ends.
        /// </summary>
        public MyMqttSynchronize(IServiceScopeFactory scopeFactory)
        {
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// Receiving the new message from the queue in MQTT
        /// </summary>
        /// <param name="e">ApplicationMessageReceivedEventArgs for information about new message</param>
        /// <returns>Synchronized the mobile device</returns>
        public async Task MessageReceivedHandler(MqttApplicationMessageReceivedEventArgs e)
        {
            // Only a topic exactly equal to "CHANNEL" with a payload that parses as an int starts
            // a sync. Any other message is ignored.
            var message = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
            if (e.ApplicationMessage.Topic == "CHANNEL" && int.TryParse(message, out _))
            {
                // The steps are awaited one after another, so messages go out in this entity
                // order. An exception in any step skips all the later ones. Parse cannot fail here
                // because TryParse has already accepted the text.
                await SendRolesByInstitutionId(int.Parse(message));
                await SendSubjectsByInstitutionId(int.Parse(message));
                await SendCoursesByInstitutionId(int.Parse(message));
                await SendSectionsByInstitutionId(int.Parse(message));
                await SendUsersByInstitutionId(int.Parse(message));
                await SendTopicsByInstitutionId(int.Parse(message));
                await SendSectionTopicsByInstitutionId(int.Parse(message));
                await SendFilesTopicsByInstitutionId(int.Parse(message));
                await SendExercisesByInstitutionId(int.Parse(message));

                //Send all objects by Institution
            }
        }

        /// <summary>
        /// Public method to send the constructed objects through the MQTT Queue and Broker
        /// </summary>
        /// <param name="topic">Topic</param>
        /// <param name="payload">Message</param>
        /// <returns>Sending to the mobile client the information</returns>
        public async Task PublishMessageAsync(string topic, string payload)
        {
            // Every record opens its own connection, publishes, and disconnects. Fifty roles
            // therefore mean fifty connect and disconnect round trips to the default host and port
            // 1883.
            MyMqttServer mqtt = new MyMqttServer();
            await mqtt.Run(topic, payload);
        }

        /// <summary>
        /// Send all roles by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the roles by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendRolesByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            // Every role row is sent whatever the institution. The channel only forms the topic
            // name. The same holds for subjects, courses, topics, section topics, files and
            // exercises.
            var rolesList = await _db.Role.ToListAsync();

            foreach (var role in rolesList)
            {
                await PublishMessageAsync($"{channel}_Role_POST", JsonConvert.SerializeObject(role));
            }
        }

        /// <summary>
        /// Send all subjects by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the subjects by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendSubjectsByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            var subjectsList = await _db.Subject.ToListAsync();
            foreach (var item in subjectsList)
            {
                await PublishMessageAsync($"{channel}_Subject_POST", JsonConvert.SerializeObject(item));
            }
        }

        /// <summary>
        /// Send all courses by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the courses by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendCoursesByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            var coursesList = await _db.Course.ToListAsync();
            foreach (var course in coursesList)
            {
                await PublishMessageAsync($"{channel}_Course_POST", JsonConvert.SerializeObject(course));
            }
        }

        /// <summary>
        /// Send all sections by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the sections by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendSectionsByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            // Unlike most steps, sections are filtered by the institution id.
            var sectionList = await _db.SectionHeader.Where(x => x.InstitutionId == channel).ToListAsync();
            foreach (var section in sectionList)
            {
                await PublishMessageAsync($"{channel}_SectionHeader_POST", JsonConvert.SerializeObject(section));
            }
        }

        /// <summary>
        /// Send all users by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the users by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendUsersByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            //Obtain UserId's from the Institution
            var userIdList = await _db.UserInstitution.Where(x => x.InstitutionId == channel)
                .Select(x => x.UserId)
                .ToListAsync();

            foreach (var userId in userIdList)
            {
                // This returns null when the user row is missing, and the text "null" is still
                // published. It throws when more than one row matches the id.
                var user = await _db.User.SingleOrDefaultAsync(x=>x.Id == userId);

                //Send the user Object as Json throw MQTT Client
                await PublishMessageAsync($"{channel}_User_POST", JsonConvert.SerializeObject(user));

                //Send Users Roles
                await SendUserRolesByUserId(userId, channel);

                //Send Users Sections
                await SendUserSectionsByUserId(userId, channel);
            }
        }

        /// <summary>
        /// Send all users roles by user id to the mobile device
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="channel">Institution id</param>
        /// <returns>Send a list of the users roes by user id throw the queue to a specific mobile device or queue</returns>
        public async Task SendUserRolesByUserId(int userId, int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            // Roles are filtered only by user, so a user in several institutions gets every one of
            // their roles on this channel.
            var userRolesList = await _db.UserRole.Where(x => x.UserId == userId).ToListAsync();

            foreach (var userRole in userRolesList)
            {
                await PublishMessageAsync($"{channel}_UserRole_POST", JsonConvert.SerializeObject(userRole));
            }
        }

        /// <summary>
        /// Send all users section by user id to the mobile device
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="channel">Institution id</param>
        /// <returns>Send a list of the users sections by user id throw the queue to a specific mobile device or queue</returns>
        public async Task SendUserSectionsByUserId(int userId, int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            // Filtered only by user, like the user roles above.
            var userSectionsList = await _db.UserSection.Where(x => x.UserId == userId).ToListAsync();
            foreach (var userSection in userSectionsList)
            {
                await PublishMessageAsync($"{channel}_UserSection_POST", JsonConvert.SerializeObject(userSection));
            }
        }

        /// <summary>
        /// Send all topics by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the sections by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendTopicsByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();

            var topics = await _db.Topic.ToListAsync();
            foreach (var topic in topics)
            {
                await PublishMessageAsync($"{channel}_Topic_POST", JsonConvert.SerializeObject(topic));
            }
        }

        /// <summary>
        /// Send all section topics by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the section topics by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendSectionTopicsByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            var sectionTopicsList = await _db.SectionTopic.ToListAsync();
            foreach (var sectionTopic in sectionTopicsList)
            {
                await PublishMessageAsync($"{channel}_SectionTopic_POST", JsonConvert.SerializeObject(sectionTopic));
            }
        }

        /// <summary>
        /// Send all section topic files by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the section topics files by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendFilesTopicsByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();
            var sectionTopicFilesList = await _db.File.ToListAsync();
            foreach (var sectionTopicFile in sectionTopicFilesList)
            {
                await PublishMessageAsync($"{channel}_File_POST", JsonConvert.SerializeObject(sectionTopicFile));
            }
        }

        /// <summary>
        /// Send all exercises by Institution Id to the mobile device
        /// </summary>
        /// <param name="channel">Institution ID</param>
        /// <returns>Send a list of the exercises by Institution Id throw the queue to a specific mobile device or queue</returns>
        public async Task SendExercisesByInstitutionId(int channel)
        {
            using var scope = _scopeFactory.CreateScope();
            var _db = scope.ServiceProvider.GetRequiredService<AppDBContext>();

            //Obtain exercises list
            var exercisesList = await _db.Exercise.ToListAsync();
            foreach (var exercise in exercisesList)
            {
                await PublishMessageAsync($"{channel}_Exercise_POST", JsonConvert.SerializeObject(exercise));
            }
        }
    }
}
