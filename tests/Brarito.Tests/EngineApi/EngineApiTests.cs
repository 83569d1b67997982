/*
 * Exercises the kiosk engine's HTTP API end to end, and its controllers on their own. The
 * EngineProgram fixture writes a Lua script that seeds two reservation files, machine settings and
 * a rental session. It starts three processes through the PreferenceManagerTests helpers, then
 * stops them and deletes the registry key, script and data folder. Tests reach the API through
 * Send, which returns status and body even for error answers, or through the KioskEngineApi client
 * classes while an IHttpService sits in the shared ServiceLocator. Sent checks what the engine
 * forwarded, and EngineApiControllerTests calls controllers with no rental services registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.API.Controllers.EngineApplication;
using Brarito.KioskEngine.API.Controllers.KioskHealth;
using Brarito.KioskEngine.API.Controllers.ProfileData;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient;
using Brarito.Rental.Services.App;
using Xunit;

namespace Brarito.Tests.EngineApi
{
    /// <summary>The engine tests share the service locator and the engine API's port: they run alone.</summary>
    [CollectionDefinition("Kiosk engine", DisableParallelization = true)]
    public class KioskEngineCollection
    {
    }

    /// <summary>
    /// The engine API (028) as the engine program serves it through APIService, on the configuration's base URL
    /// (http://localhost:9002), with the rental application set up by its script and the kiosk client service (013)
    /// and the back-end stand-in running.
    /// </summary>
    [Collection("Kiosk engine")]
    public class EngineApiTests : IClassFixture<EngineApiTests.EngineProgram>, IDisposable
    {
        private const string BaseUrl = "http://localhost:9002";
        // The kiosk's id, which the machine settings keep where 033's store manager reads it (the machine's registry).
        private const string StoreKey = @"SOFTWARE\Brarito\REDS\Kiosk Engine\Store";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own IHttpService in
        /// the shared ServiceLocator, and Dispose takes it out again so none is left for the other
        /// classes in the collection.
        /// </summary>
        public EngineApiTests()
        {
            ServiceLocator.Instance.AddService(typeof(IHttpService), new HttpService(LogHelper.Instance, new HttpClient()));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IHttpService));
        }

        /// <summary>The engine program with its script's settings and reservation, once for these tests.</summary>
        public sealed class EngineProgram : IDisposable
        {
            /// <summary>
            /// GUID-named so no two runs share a folder; Dispose removes it with rm -rf.
            /// </summary>
            private readonly string m_clientServiceData = Path.Combine(Path.GetTempPath(), "engine-api-kcs-" + Guid.NewGuid().ToString("N"));
            private readonly string m_script = Path.Combine(Path.GetTempPath(), "engine-api-" + Guid.NewGuid().ToString("N") + ".lua");
            private readonly IDisposable m_clientService;
            private readonly IDisposable m_backEnd;
            private readonly IDisposable m_engine;

            /// <summary>
            /// As an IClassFixture this is built once before the first EngineApiTests test and
            /// disposed after the last. Every test therefore sees the state earlier ones left: R-10
            /// may already be cancelled, the broker registration toggled and Region written. No
            /// test may rely on something another test changes.
            /// </summary>
            public EngineProgram()
            {
                // Seeds the engine: creates Data/Reservations under the running path if it is
                // missing, and writes R-9 with history title 42 and R-10 without one. It stores
                // the update manager URL, Store ID 1234 and RunInitialSync as machine values, and
                // opens a rental session with a cart. Each doubled quote in the verbatim string is
                // one quote in the Lua text.
                File.WriteAllText(m_script, @"
local reservations = kernel.combinepaths(kernel.combinepaths(kernel.expandmacros('${RunningPath}'), 'Data'), 'Reservations')
if not kernel.doesdirectoryexist(reservations) then os.execute('mkdir -p ""' .. reservations .. '""') end
kernel.writealltext(kernel.combinepaths(reservations, 'R-9.dat'), [[{ ""$type"": ""Brarito.Rental.Model.Reservation.DataFile.ReservationDataFile_V002, Brarito.Rental.Model"",
  ""ReferenceNumber"": ""R-9"", ""ReservationDetails"": { ""$type"": ""Brarito.Rental.Model.Reservation.ReservationDetails, Brarito.Rental.Model"", ""ReferenceNumber"": ""R-9"",
    ""HistoryTitleIds"": [ 42 ] } }]])
kernel.writealltext(kernel.combinepaths(reservations, 'R-10.dat'), [[{ ""$type"": ""Brarito.Rental.Model.Reservation.DataFile.ReservationDataFile_V002, Brarito.Rental.Model"",
  ""ReferenceNumber"": ""R-10"", ""ReservationDetails"": { ""$type"": ""Brarito.Rental.Model.Reservation.ReservationDetails, Brarito.Rental.Model"", ""ReferenceNumber"": ""R-10"" } }]])
kernel.setmachinevalue('Remote Services\\Store Services', 'UpdateManagerServiceURL', 'rcp://localhost:7014')
kernel.setmachinevalue('Store', 'ID', '1234')
kernel.setmachinevalue('Store', 'RunInitialSync', true)
kernel.setup_the_rental_application()
kernel.close_open_session_and_start_new_rental_session('test')
kernel.create_rental_shopping_cart(kernel.sessionstartnew2('1234'))
print('ready')
kernel.timercreate('alive', 1000, 1000, function() end)");
                // Started in this order; Dispose stops them in the reverse order.
                m_clientService = PreferenceManager.PreferenceManagerTests.StartClientService(m_clientServiceData);
                m_backEnd = PreferenceManager.PreferenceManagerTests.StartBackEnd();
                m_engine = PreferenceManager.PreferenceManagerTests.StartEngine(m_script);
            }

            public void Dispose()
            {
                m_engine.Dispose();
                m_backEnd.Dispose();
                m_clientService.Dispose();
                // The false argument keeps DeleteSubKeyTree from throwing when the key is already
                // gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(StoreKey, false);
                File.Delete(m_script);
                Process.Start("rm", $"-rf \"{m_clientServiceData}\"").WaitForExit();
            }
        }

        [Fact]
        public async Task EngineCoreRoutesGiveThePreferenceValuesMachineSettingsAndVersions()
        {
            // The URL asserted below is the one the script stored as UpdateManagerServiceURL.
            var value = Send("GET", "/api/enginecore/getpreferencevalue?pageName=UpdateServices_General&settingName=UpdateManagerServiceURL");
            var versions = Send("GET", "/api/enginecore/getkioskengineversions");

            Assert.Equal(HttpStatusCode.OK, value.Item1);
            Assert.Contains("rcp://localhost:7014", value.Item2);
            Assert.Contains("{\"Name\":\"Brarito.KioskEngine\",\"Version\":\"1.0.0.0\"}", versions.Item2);
            // the preference manager's store page reads them through its engine-core client
            Assert.Equal("1234", await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "ID", null));
            // With a false default the type argument is inferred as bool; the script stored true.
            Assert.True(await KioskEngineApiEngineCoreClient.GetMachineSettingValue("Store", "RunInitialSync", false));
            // InitialSyncType is never written by the script, so the default passed in, null,
            // comes back.
            Assert.Null(await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "InitialSyncType", null));
        }

        [Fact]
        public void HealthAlertRouteSendsATestAlertThroughTheHealthServiceToTheKioskDataService()
        {
            // The forwarded alert is looked up with Sent, which polls until a body holding the
            // text appears, rather than read once.
            Assert.Equal(HttpStatusCode.OK, Send("POST", "/api/health/alert").Item1);

            string alert = Sent("kioskdata/api/kioskdata/kioskalert", "TestSubAlertType");
            Assert.Contains("\"KioskId\":1234", alert);
            Assert.Contains("\"AlertMessage\":\"Test Kiosk Alert generated thru the F4 menu\"", alert);
        }

        [Fact]
        public async Task ReservationClientListsTheKiosksReservationsThroughTheRentalReservationService()
        {
            var listed = await KioskEngineApiReservationClient.GetReservations();

            Assert.True(listed.IsSuccessStatusCode);
            // The predicate form accepts other reservations in the list, such as R-10 if the
            // cancellation test has not run yet, while still requiring exactly one R-9.
            var only = Assert.Single(listed.Response.Content, reservation => reservation.ReferenceNumber == "R-9");
            Assert.Equal("R-9", only.ReferenceNumber);
            Assert.Equal(new List<int> { 42 }, only.ReservationDetails.HistoryTitleIds);
        }

        [Fact]
        public void EngineRoutesAnswerTheProcessIdAndThePingSettingsAndNotFoundElsewhere()
        {
            var processId = Send("GET", "/api/engine/processid");
            Assert.Equal(HttpStatusCode.OK, processId.Item1);
            // The body is used as a bare process id in the /proc path, so it must come back
            // unquoted; reading cmdline ties that id to the engine's executable and needs a Linux
            // /proc file system.
            Assert.Contains("Brarito.KioskEngine.exe", File.ReadAllText($"/proc/{processId.Item2}/cmdline"));
            Assert.Equal((HttpStatusCode.OK, "{\"PingInterval\":60000,\"Enabled\":true}"), Send("GET", "/api/kioskhealth/getpingserviceinfo"));
            Assert.Equal(HttpStatusCode.NotFound, Send("GET", "/api/enginecore/nothing").Item1);
        }

        [Fact]
        public void BrokerRegistrationAndSettingChangesAreAnsweredThroughTheUpdateClientStandIn()
        {
            // The second registration answers Conflict only because the first succeeded; no other
            // test registers, so these codes depend only on the order within this test.
            Assert.Equal(HttpStatusCode.OK, Send("POST", "/api/reservation/registerwithbrokerservice").Item1);
            Assert.Equal(HttpStatusCode.Conflict, Send("POST", "/api/reservation/registerwithbrokerservice").Item1);
            Assert.Equal(HttpStatusCode.OK, Send("POST", "/api/reservation/unregisterfrombrokerservice").Item1);
            Assert.Contains("\"KioskId\":1234", Sent("updateclient/api/Broker/UnRegister", "1234"));
            Assert.Equal(HttpStatusCode.OK, Send("GET", "/api/configuration/settingvalues/changes").Item1);
        }

        [Fact]
        public void CancelledReservationIsAnsweredAndGone()
        {
            // No other assertion uses R-10, so cancelling it here leaves R-9 for the listing test;
            // the repeat answers NotFound because the reservation is gone.
            Assert.Equal(HttpStatusCode.OK, Send("POST", "/api/reservation/cancelreservation?referenceNumber=R-10").Item1);
            Assert.Equal(HttpStatusCode.NotFound, Send("POST", "/api/reservation/cancelreservation?referenceNumber=R-10").Item1);
        }

        [Fact]
        public void LoyaltyTestItemsOfTheCurrentCartAndTheHealthPingAreAnswered()
        {
            // The route is called twice, once for the status and once for the body; the body is a
            // JSON object whose Content property, written without formatting, must be the empty
            // array for the cart the script created.
            Assert.Equal((HttpStatusCode.OK, "[]"), (Send("GET", "/api/shoppingcart/loyaltytestshoppingcartitems").Item1,
                Newtonsoft.Json.Linq.JObject.Parse(Send("GET", "/api/shoppingcart/loyaltytestshoppingcartitems").Item2)["Content"].ToString(Newtonsoft.Json.Formatting.None)));
            Assert.Equal(HttpStatusCode.OK, Send("POST", "/api/health/ping").Item1);
        }

        [Fact]
        public async Task PostWithoutABodyOrContentTypeIsAnsweredAndTheApiGoesOnAnswering()
        {
            // 029's clients post the value in the query string, with no body
            var saved = await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Store", "Region", "North");

            // The read-back below shows that the bodyless POST stored the value and that the API
            // still answers after it.
            Assert.True(saved.IsSuccessStatusCode);
            Assert.Equal("North", await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "Region", null));
        }

        /// <summary>The first body the back-end stand-in was sent on the path that holds the text, waited for.</summary>
        internal static string Sent(string path, string text)
        {
            // Polls the back end's _sent listing for the path every 200 ms for up to 20 seconds.
            // Each recorded body is re-serialized without formatting so callers can match compact
            // text such as "KioskId":1234. Returns the first body containing the text, or on
            // timeout the whole listing, so the caller's Contains assertion fails showing what was
            // received.
            using (var client = new HttpClient())
            {
                var watch = Stopwatch.StartNew();
                while (true)
                {
                    string sent = client.GetStringAsync("http://localhost:9010/_sent/" + path).Result;
                    string found = Newtonsoft.Json.Linq.JArray.Parse(sent).Select(item => item.ToString(Newtonsoft.Json.Formatting.None)).FirstOrDefault(item => item.Contains(text));
                    if (found != null || watch.Elapsed > TimeSpan.FromSeconds(20))
                        return found ?? sent;
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// A synchronous HttpWebRequest reports non-success statuses by throwing WebException.
        /// Those carrying a response are unwrapped so callers can assert 404, 409 or 500, while
        /// failures without one, such as a refused connection, propagate.
        /// </summary>
        private static (HttpStatusCode, string) Send(string method, string path)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.Method = method;
            // an empty body (without it, Mono's HttpWebRequest leaves the length out and the listener asks for it)
            if (method == "POST")
                request.ContentLength = 0;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (response.StatusCode, reader.ReadToEnd());
        }
    }

    /// <summary>
    /// The engine API's controllers called as the API calls them, in an engine where no rental services are
    /// registered: each answers with its own failure.
    /// </summary>
    [Collection("Kiosk engine")]
    public class EngineApiControllerTests
    {
        [Fact]
        public void EngineProcessIdAndShutdownFailWithoutApplicationService()
        {
            // Request and Configuration are set so the controller can build HttpResponseMessage
            // answers outside a hosted Web API.
            var controller = new EngineApplicationController { Request = new HttpRequestMessage(), Configuration = new System.Web.Http.HttpConfiguration() };

            var processId = controller.GetProcessId();
            var shutdown = controller.PerformShutdown();

            // With no application service the process id answer is 500 with a JSON null body, and
            // shutdown names the FileSetsService lookup that failed.
            Assert.Equal(HttpStatusCode.InternalServerError, processId.StatusCode);
            Assert.Equal("null", processId.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.InternalServerError, shutdown.StatusCode);
            Assert.Equal("{\"ProcessId\":null,\"Error\":\"Unable to find FileSetsService.\"}", shutdown.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public async Task KioskHealthReportsMissingPingServiceInBodyOnly()
        {
            // No request or configuration is set here: these actions return plain objects, so the
            // 500 shows only in the returned StatusCode and Errors, and the info falls back to
            // zero and false.
            var controller = new KioskHealthController();

            var ping = await controller.SendPing();
            var info = await controller.GetPingServiceInfo();

            Assert.Equal(500, ping.StatusCode);
            Assert.Equal("PingService is null.", Assert.Single(ping.Errors).Message);
            Assert.Equal((0, false), (info.PingInterval, info.Enabled));
        }

        [Fact]
        public async Task ProfileDataWithoutDataServiceAnswers500WithError()
        {
            var controller = new ProfileDataController { Request = new HttpRequestMessage(), Configuration = new System.Web.Http.HttpConfiguration() };

            var answer = await controller.GetKioskProductIds();

            Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
            Assert.Contains("\"Errors\":[{\"Code\":\"InternalServerError\",\"Message\":\"Unable to get kiosk product ids.\"}]", await answer.Content.ReadAsStringAsync());
        }
    }
}
