using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Valrizo.ValrizoInstaller.UsageAnalytics;
using Xunit;

namespace Valrizo.ValrizoInstaller.Tests
{
    public sealed class Ga4EventsLoggerTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Ga4EventsLogger logger;

        public Ga4EventsLoggerTests()
        {
            string address = $"http://127.0.0.1:{Loopback.FreePort()}/";
            listener.Prefixes.Add(address);
            listener.Start();
            logger = new Ga4EventsLogger("G-TEST", "secret", "user-1") { CollectAddress = address + "mp/collect" };
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public async Task Send_PostsQueuedEventsInOneRequestWithTheRegion()
        {
            logger.AddEvent("SessionStarted", "Win32NT", "10.0", "ValrizoInstaller", "1.0", 1);
            logger.AddEvent("Installation_Basic", "Win32NT", "10.0", "Valrizo Sheets", "1.10.0", -2);
            logger.Region = "AUT";

            Task sending = logger.Send();
            HttpListenerContext context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
            string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            context.Response.StatusCode = 204;
            context.Response.Close();
            await sending;

            Assert.Equal("POST", context.Request.HttpMethod);
            Assert.Equal("/mp/collect", context.Request.Url.AbsolutePath);
            Assert.Equal("G-TEST", context.Request.QueryString["measurement_id"]);
            Assert.Equal("secret", context.Request.QueryString["api_secret"]);
            JObject payload = JObject.Parse(body);
            Assert.Equal("user-1", (string)payload["client_id"]);
            Assert.Equal("AUT", (string)payload["user_properties"]["region"]["value"]);
            Assert.Equal(new[] { "SessionStarted", "Installation_Basic" }, payload["events"].Select(x => (string)x["name"]));
            Assert.Equal("Valrizo Sheets", (string)payload["events"][1]["params"]["application_name"]);
            Assert.Equal(-2, (int)payload["events"][1]["params"]["status"]);

            // The queue was emptied by the first send.
            await AssertNothingIsPosted(logger.Send());
        }

        [Fact]
        public async Task Send_PostsNothingWhenNothingIsQueued()
        {
            await AssertNothingIsPosted(logger.Send());
        }

        private async Task AssertNothingIsPosted(Task sending)
        {
            Task<HttpListenerContext> request = listener.GetContextAsync();
            Assert.NotSame(request, await Task.WhenAny(request, Task.Delay(500)));
            Assert.True(sending.IsCompleted);
        }
    }
}
