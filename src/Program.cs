/*
 * Starts the service: a host holding the SQLite context and the MQTT server as a hosted service,
 * then a separate client subscribed to a command topic whose messages go to the synchronize
 * handler. The schema is created before anything runs, and the client stays connected until the
 * host stops.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Models;
using MQTTnet;
using Services.MQTT;
using System;
using System.Threading.Tasks;

namespace Services
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            IHost host = Host.CreateDefaultBuilder(args)
                .ConfigureServices((context, services) =>
                {
                    // The connection string named AppDB comes from configuration; RunAsync starts
                    // the hosted MQTT server.
                    services.AddDbContext<AppDBContext>(options => options.UseSqlite(context.Configuration.GetConnectionString("AppDB")));
                    services.AddHostedService<MyMqttServer>();
                })
                .Build();

            using (var scope = host.Services.CreateScope())
            {
                // The context is registered as scoped, so it is resolved and disposed inside a
                // scope; EnsureCreated builds the tables when the database is absent but leaves an
                // existing schema untouched.
                scope.ServiceProvider.GetRequiredService<AppDBContext>().Database.EnsureCreated();
            }

            using IMqttClient channel = await SubscribeChannel(new MyMqttSynchronize(host.Services.GetRequiredService<IServiceScopeFactory>()));
            // This call waits until shutdown, and the channel client, declared with using, is
            // disposed only after it returns.
            await host.RunAsync();
        }

        /// <summary>
        /// Connects a client to the broker that subscribes to "CHANNEL" and hands each message to
        /// the synchronize handler
        /// </summary>
        /// <param name="synchronize">Handler of the institution ids</param>
        /// <returns>The connected client</returns>
        public static async Task<IMqttClient> SubscribeChannel(MyMqttSynchronize synchronize)
        {
            IMqttClient client = new MqttClientFactory().CreateMqttClient();
            // The handler is attached before connecting, so messages that arrive right after
            // subscribing are not missed.
            client.ApplicationMessageReceivedAsync += synchronize.MessageReceivedHandler;
            // MQTT_HOST overrides the broker host, which the tests set to loopback; otherwise a
            // public default host is used, always on port 1883.
            var options = new MqttClientOptionsBuilder()
                .WithTcpServer(Environment.GetEnvironmentVariable("MQTT_HOST") ?? "test.mosquitto.org", 1883)
                .Build();
            await client.ConnectAsync(options);
            await client.SubscribeAsync("CHANNEL");
            return client;
        }
    }
}
