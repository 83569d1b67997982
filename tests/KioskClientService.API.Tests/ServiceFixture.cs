/*
 * Runs the kiosk client service in-process against a separate back-end web app, each on a loopback
 * port found at runtime, so xUnit tests can share one running pair. InitializeAsync starts the
 * back end first. It then builds the service host with in-memory settings that point every
 * downstream URL at paths under the back end and put its data in a per-fixture temp folder. Tests
 * drive the service with Call, seed back-end data with Keep and read what the service posted with
 * Sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace KioskClientService.API.Tests
{
    /// <summary>
    /// Starts the back-end stand-in and the kiosk client service (Program's web host with Startup)
    /// on free loopback ports, the service's data in a fresh folder.
    /// </summary>
    public sealed class ServiceFixture : IAsyncLifetime
    {
        /// <summary>
        /// StartBackEnd replaces this host each time it runs. The URL stays fixed, so the service's
        /// configured addresses still work after a restart.
        /// </summary>
        private WebApplication _backEnd;
        private string _backEndUrl;
        private IWebHost _service;

        public HttpClient Service { get; private set; }
        public HttpClient BackEnd { get; private set; }
        /// <summary>
        /// A new GUID per fixture keeps runs from sharing data. DisposeAsync deletes the folder
        /// recursively.
        /// </summary>
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "kcs-tests-" + Guid.NewGuid());

        public async Task InitializeAsync()
        {
            // The URL is kept in a field because StartBackEnd reuses it when a test brings the
            // back end back up.
            var backEnd = _backEndUrl = "http://127.0.0.1:" + FreePort();
            var service = "http://127.0.0.1:" + FreePort();
            // Started before the service, so the back end is already listening when the service
            // begins calling it.
            await StartBackEnd();

            var settings = new Dictionary<string, string>
            {
                ["AppSettings:DataFilePath"] = DataPath,
                ["AppSettings:ServiceUrl"] = service,
                ["AppSettings:DefaultProxyServiceUrl"] = backEnd + "/proxy",
                ["AppSettings:UpdateClientServiceUrl"] = backEnd + "/updateclient",
                ["AppSettings:HttpQueuePollingInterval"] = "1100",
                ["AppSettings:HttpQueueMaxPollingInterval"] = "1200",
                ["AppSettings:HttpQueueAlertRetryThreshold"] = "2",
                ["KioskConfigurationSettings:KioskClientProxyApi:ProxyApiUrl"] = backEnd + "/proxy",
                ["KioskConfigurationSettings:KioskClientDefault:KioskDataServiceUrl"] = backEnd + "/kioskdata",
                ["KioskConfigurationSettings:KioskClientDefault:InventoryApiUrl"] = backEnd + "/inventory",
                ["KioskConfigurationSettings:KioskClientDefault:TransactionApiUrl"] = backEnd + "/transaction",
                ["KioskConfigurationSettings:KioskClientDefault:ProductReelsApiUrl"] = backEnd + "/reels",
                ["KioskConfigurationSettings:KioskClientAds:AdServerUrl"] = backEnd + "/adserver",
                ["KioskConfigurationSettings:TestData:TestDataEnabled"] = "true",
            };
            // The in-memory collection is added after the builder's existing sources, so its keys
            // override matching values from them.
            _service = Program.CreateWebHostBuilder(new string[0])
                .UseUrls(service)
                .ConfigureAppConfiguration(c => c.AddInMemoryCollection(settings))
                .Build();
            await _service.StartAsync();

            Service = new HttpClient { BaseAddress = new Uri(service) };
            BackEnd = new HttpClient { BaseAddress = new Uri(backEnd) };
        }

        public async Task DisposeAsync()
        {
            await _service.StopAsync();
            await _backEnd.StopAsync();
            // Runs only after both hosts have stopped, so no host is still using the folder when
            // it is removed.
            Directory.Delete(DataPath, true);
        }

        /// <summary>The back ends go down; what they keep stays for the next start.</summary>
        public Task StopBackEnd() => _backEnd.StopAsync();

        public async Task StartBackEnd()
        {
            _backEnd = KioskBackEnd.Program.Create(new[] { "--urls", _backEndUrl });
            await _backEnd.StartAsync();
        }

        /// <summary>Stores a document in the stand-in, as the back-ends' own data.</summary>
        public async Task Keep(string path, string json, string contentType = "application/json")
        {
            (await BackEnd.PutAsync("_data/" + path, new StringContent(json, Encoding.UTF8, contentType))).EnsureSuccessStatusCode();
        }

        /// <summary>The bodies the service posted to a stand-in path.</summary>
        public async Task<JArray> Sent(string path)
        {
            // Parse throws unless the response body is a JSON array.
            return JArray.Parse(await BackEnd.GetStringAsync("_sent/" + path));
        }

        public async Task<(HttpStatusCode Status, JToken Body)> Call(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, path)
            {
                Content = new StringContent(body == null ? "" : body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            var response = await Service.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            // An empty or whitespace response gives a null Body, so callers can check the status
            // alone. Any other non-JSON text makes Parse throw.
            return (response.StatusCode, string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text));
        }

        private static int FreePort()
        {
            // Port 0 asks the OS for an unused port. The listener is stopped right after the port
            // is read, leaving the port for a host to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Test classes marked with the "service" collection share one ServiceFixture. It is
    /// initialized before the first of them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
