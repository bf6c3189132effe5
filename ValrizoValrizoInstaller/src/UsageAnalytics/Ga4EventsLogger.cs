using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller.UsageAnalytics
{
    /// <summary>
    /// Queues usage events and posts them to Google Analytics 4 through the Measurement Protocol.
    /// </summary>
    public class Ga4EventsLogger
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly string measurementId;
        private readonly string apiSecret;
        private readonly string userId;
        private readonly List<object> events = new List<object>();

        public Ga4EventsLogger(string measurementId, string apiSecret, string userId)
        {
            this.measurementId = measurementId;
            this.apiSecret = apiSecret;
            this.userId = userId;
        }

        /// <summary>
        /// The Measurement Protocol's collect address; the measurement id and API secret are added
        /// as its query.
        /// </summary>
        public string CollectAddress { get; set; } = "https://www.google-analytics.com/mp/collect";

        /// <summary>
        /// Sent as a user property with every request after it is set.
        /// </summary>
        public string Region { get; set; }

        public void AddEvent(string eventName, string platformName, string platformVersion, string applicationName, string applicationVersion, int status)
        {
            var parameters = new Dictionary<string, object>
            {
                ["platform_name"] = platformName,
                ["platform_version"] = platformVersion,
                ["application_name"] = applicationName,
                ["application_version"] = applicationVersion,
                ["status"] = status
            };
            lock (events)
                events.Add(new { name = eventName, @params = parameters });
        }

        /// <summary>
        /// Posts every queued event in one request and empties the queue. The returned task runs on
        /// its own, so the caller need not wait for it; a failed post is dropped. Nothing is posted
        /// when nothing is queued.
        /// </summary>
        public Task Send()
        {
            object[] queued;
            lock (events)
            {
                queued = events.ToArray();
                events.Clear();
            }
            if (queued.Length == 0)
                return Task.CompletedTask;

            var payload = new Dictionary<string, object>
            {
                ["client_id"] = userId,
                ["user_id"] = userId,
                ["events"] = queued
            };
            if (Region != null)
                payload["user_properties"] = new { region = new { value = Region } };

            string address = $"{CollectAddress}?measurement_id={Uri.EscapeDataString(measurementId)}" +
                             $"&api_secret={Uri.EscapeDataString(apiSecret)}";
            var content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
            return Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await Client.PostAsync(address, content);
                }
                catch (Exception) { }
            });
        }
    }
}
