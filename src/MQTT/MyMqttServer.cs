using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using MQTTnet;
using MQTTnet.Server;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Services.MQTT
{
    /// <summary>
    /// Hosted service that publishes one greeting on startup and disconnects the last client it
    /// created on shutdown.
    /// </summary>
    public class MyMqttServer : IHostedService
    {
        public IMqttClient _client;
        public MqttServer _server;

        /// <summary>
        /// Run the MQTT Client
        /// </summary>
        /// <param name="topic">Topic</param>
        /// <param name="payload">Message</param>
        /// <param name="port">Port in number</param>
        /// <param name="url">Url</param>
        /// <returns>void</returns>
        public async Task Run(string topic, object payload, int port = 1883, string url = "test.mosquitto.org")
        {
            var factory = new MqttClientFactory();
            using IMqttClient client = _client = factory.CreateMqttClient();
            var options = new MqttClientOptionsBuilder()
                .WithClientId(Guid.NewGuid().ToString())
                .WithTcpServer(Environment.GetEnvironmentVariable("MQTT_HOST") ?? url, port)
                .WithCleanSession(true)
                .Build();
            try
            {
                await _client.ConnectAsync(options, CancellationToken.None);
                // The payload must not be null, because ToString is called on it.
                await PublishMessageAsync(_client, topic, payload.ToString());
            }
            finally
            {
                // Runs even when connecting or publishing throws.
                await _client.DisconnectAsync();
            }
        }

        /// <summary>
        /// Publish a message with the MQTT connection
        /// </summary>
        /// <param name="client">Cliente for the connection</param>
        /// <param name="topic">Topic</param>
        /// <param name="payload">Message</param>
        /// <returns>void</returns>
        public async Task PublishMessageAsync(IMqttClient client, string topic, string payload)
        {
            // Retained with QoS 2, so the broker keeps the last message per topic for later
            // subscribers and delivers it exactly once.
            var message = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(payload)
                .WithRetainFlag()
                .WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.ExactlyOnce)
                .Build();
            // When the client is not connected, the message is dropped without an error.
            if (client.IsConnected)
            {
                await client.PublishAsync(message);
            }
            // The client is disconnected in every case, so it cannot be reused for a second
            // message.
            await client.DisconnectAsync();
        }

        /// <summary>
        /// Start the ciclye of MQTT Hosted Service
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>Task</returns>
        public Task StartAsync(CancellationToken cancellationToken)
        {           
            // Fire-and-forget, so host startup does not wait for the broker. The token only stops
            // the task if it is already cancelled, and exceptions thrown inside are never observed
            // by the host.
            Task.Run(() => {
                Run("Bienvenido", "Welcome to MQTT Broker").Wait();
            }, cancellationToken);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stop the hosted service
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns></returns>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            if (_client != null && _client.IsConnected)
            {
                await _client.DisconnectAsync();
            }
        }


    }
}
