/*
 * Runs the MQTT side end to end against a local broker. One test checks the welcome that the
 * hosted server retains. The other publishes an institution id on the command topic and inspects
 * what the synchronize handler publishes back. The fixture starts the broker once and points
 * MQTT_HOST at it before any client connects. WaitFor polls for results because publishing
 * completes on other threads.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models;
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json.Linq;
using Services.MQTT;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// MQTTnet's in-process broker on 127.0.0.1:1883, with MQTT_HOST pointing the program at it.
    /// </summary>
    public sealed class BrokerFixture : IAsyncLifetime
    {
        public MqttServer Server { get; private set; }

        public async Task InitializeAsync()
        {
            // This is set before any SubscribeChannel call reads it, so clients dial this broker
            // instead of the default host.
            Environment.SetEnvironmentVariable("MQTT_HOST", "127.0.0.1");
            var factory = new MqttServerFactory();
            // Binds loopback port 1883, the port that SubscribeChannel always dials.
            Server = factory.CreateMqttServer(factory.CreateServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointPort(1883)
                .Build());
            await Server.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await Server.StopAsync();
            Server.Dispose();
        }
    }

    /// <summary>
    /// Through IClassFixture, both tests of this class run against one broker instance.
    /// </summary>
    public class MqttTests : IClassFixture<BrokerFixture>
    {
        private readonly MqttServer _broker;

        public MqttTests(BrokerFixture fixture)
        {
            _broker = fixture.Server;
        }

        [Fact]
        public async Task Start_LeavesTheWelcomeRetainedOnBienvenido()
        {
            // The server is created directly, without the host, and StartAsync is expected to
            // leave the welcome as a retained message.
            var service = new MyMqttServer();
            await service.StartAsync(CancellationToken.None);

            // Retained messages are read from the broker itself, so the check needs no subscriber.
            MqttApplicationMessage welcome = await WaitFor(async () => (await _broker.GetRetainedMessagesAsync()).FirstOrDefault(m => m.Topic == "Bienvenido"));
            Assert.NotNull(welcome);
            Assert.Equal("Welcome to MQTT Broker", welcome.ConvertPayloadToString());
            await service.StopAsync(CancellationToken.None);
        }

        [Fact]
        public async Task Sync_InstitutionIdOnChannelBringsItsRows()
        {
            using var testDb = new TestDb();
            var services = new ServiceCollection();
            // Registering the context on the test database's open connection lets every scope the
            // handler creates see the seeded rows.
            services.AddDbContext<AppDBContext>(options => options.UseSqlite(testDb.Connection));
            using ServiceProvider provider = services.BuildServiceProvider();
            var published = new ConcurrentQueue<MqttApplicationMessage>();
            // Records each message the broker handles, including those the handler publishes in
            // reply.
            _broker.InterceptingPublishAsync += e =>
            {
                published.Enqueue(e.ApplicationMessage);
                return Task.CompletedTask;
            };

            using IMqttClient channel = await Program.SubscribeChannel(new MyMqttSynchronize(provider.GetRequiredService<IServiceScopeFactory>()));
            // Injecting on the broker publishes "1" to CHANNEL as if from another client, naming
            // institution 1 of the seed.
            await _broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(new MqttApplicationMessageBuilder().WithTopic("CHANNEL").WithPayload("1").Build()));
            // The test waits for the exercise topic before it reads the other topics.
            Assert.True(await WaitFor(() => Task.FromResult(published.Any(m => m.Topic == "1_Exercise_POST"))));

            // Parses every payload on one topic as a JSON object, in arrival order.
            List<JObject> rows(string topic) => published.Where(m => m.Topic == topic).Select(m => JObject.Parse(m.ConvertPayloadToString())).ToList();
            // Institution 1 owns sections 1 and 2 of the seed; section 3 belongs to institution 2
            // and must not appear.
            Assert.Equal(new[] { 1, 2 }, rows("1_SectionHeader_POST").Select(r => (int)r["Id"]));
            // Only the first seeded user is linked to institution 1, so exactly one user row is
            // sent.
            Assert.Equal("Ana", (string)Assert.Single(rows("1_User_POST"))["FirstName"]);
            // The first user's single UserRole row carries RoleId 3.
            Assert.Equal(3, (int)Assert.Single(rows("1_UserRole_POST"))["RoleId"]);
            // These are the first user's two UserSection rows, for sections 1 and 2.
            Assert.Equal(new[] { 1, 2 }, rows("1_UserSection_POST").Select(r => (int)r["SectionId"]));
            Assert.Single(rows("1_Role_POST"));
        }

        private static async Task<T> WaitFor<T>(Func<Task<T>> probe)
        {
            T value = await probe();
            // Retries every 100 ms, up to 300 times (about 30 seconds), while the probe gives the
            // default value, null or false; after that the last value is returned and the caller's
            // assert fails.
            for (int i = 0; i < 300 && EqualityComparer<T>.Default.Equals(value, default); i++)
            {
                await Task.Delay(100);
                value = await probe();
            }
            return value;
        }
    }
}
