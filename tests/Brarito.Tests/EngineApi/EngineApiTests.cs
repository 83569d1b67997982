using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Xunit;

namespace Brarito.Tests.EngineApi
{
    /// <summary>The engine tests share the service locator and the pool threads: they run alone.</summary>
    [CollectionDefinition("Kiosk engine", DisableParallelization = true)]
    public class KioskEngineCollection
    {
    }

    /// <summary>
    /// The engine API (028) as the engine start serves it, on a free loopback port. No rental services are in the
    /// engine here, so each controller answers with its own failure path.
    /// </summary>
    [Collection("Kiosk engine")]
    public class EngineApiTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "engine-api-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string m_baseUrl;
        private readonly KioskEngine.Engine m_engine;

        public EngineApiTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            m_baseUrl = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(m_dataPath);
            // Pool threads that earlier tests in this process left waiting are not the API's: the pool grows past
            // them at once, so that only what the API itself holds can keep work waiting.
            System.Threading.ThreadPool.GetMaxThreads(out int maxWorkers, out int maxPorts);
            System.Threading.ThreadPool.GetAvailableThreads(out int freeWorkers, out int freePorts);
            System.Threading.ThreadPool.GetMinThreads(out m_minWorkers, out m_minPorts);
            System.Threading.ThreadPool.SetMinThreads(Math.Max(m_minWorkers, maxWorkers - freeWorkers + Environment.ProcessorCount), m_minPorts);
            m_engine = KioskEngine.Engine.Start(m_dataPath, m_baseUrl);
        }

        private readonly int m_minWorkers;
        private readonly int m_minPorts;

        public void Dispose()
        {
            m_engine.ShutDown();
            ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
            Directory.Delete(m_dataPath, true);
            System.Threading.ThreadPool.SetMinThreads(m_minWorkers, m_minPorts);
        }

        [Fact]
        public void PoolThreadsStayFreeWhileTheApiIsUp()
        {
            Send("GET", "/api/kioskhealth/getpingserviceinfo");
            var watch = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < 5; i++)
                Send("GET", "/api/kioskhealth/getpingserviceinfo");
            var started = new System.Threading.ManualResetEvent(false);
            System.Threading.ThreadPool.QueueUserWorkItem(_ => started.Set());
            Assert.True(started.WaitOne(500));
            Assert.InRange(watch.ElapsedMilliseconds, 0, 2500);
        }

        [Fact]
        public void EngineProcessIdAndShutdownFailWithoutApplicationService()
        {
            Assert.Equal((HttpStatusCode.InternalServerError, "null"), Send("GET", "/api/engine/processid"));
            Assert.Equal((HttpStatusCode.InternalServerError, "{\"ProcessId\":null,\"Error\":\"Unable to find FileSetsService.\"}"), Send("POST", "/api/engine/shutdown"));
        }

        [Fact]
        public void KioskHealthReportsMissingPingServiceInBodyOnly()
        {
            var ping = Send("POST", "/api/kioskhealth/ping");
            Assert.Equal(HttpStatusCode.OK, ping.Item1);
            Assert.Contains("\"Message\":\"PingService is null.\"", ping.Item2);
            Assert.Contains("\"StatusCode\":500", ping.Item2);
            Assert.Equal((HttpStatusCode.OK, "{\"PingInterval\":0,\"Enabled\":false}"), Send("GET", "/api/kioskhealth/getpingserviceinfo"));
        }

        [Fact]
        public void ProfileDataWithoutDataServiceAnswers500WithError()
        {
            var answer = Send("GET", "/api/profiledata/kioskproductids");
            Assert.Equal(HttpStatusCode.InternalServerError, answer.Item1);
            Assert.Contains("\"Errors\":[{\"Code\":\"InternalServerError\",\"Message\":\"Unable to get kiosk product ids.\"}]", answer.Item2);
        }

        [Fact]
        public void EngineCoreReadsAPreferencePageValueAndTheVersions()
        {
            ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", "UpdateManagerServiceURL", "rcp://localhost:7014");

            var value = Send("GET", "/api/enginecore/getpreferencevalue?pageName=UpdateServices_General&settingName=UpdateManagerServiceURL");
            var versions = Send("GET", "/api/enginecore/getkioskengineversions");

            Assert.Equal(HttpStatusCode.OK, value.Item1);
            Assert.Contains("rcp://localhost:7014", value.Item2);
            Assert.Contains("{\"Name\":\"Brarito.KioskEngine\",\"Version\":\"1.0.0.0\"}", versions.Item2);
        }

        [Fact]
        public void HealthAlertRouteSendsATestAlertThroughTheHealthService()
        {
            var calls = new System.Collections.Generic.List<string>();
            ServiceLocator.Instance.AddService(typeof(IStoreServices), Stub<IStoreServices>.Of((name, args) => name == "get_StoreNumberString" ? "1001" : null));
            ServiceLocator.Instance.AddService(typeof(Brarito.Rental.Model.Health.IHealthServices), Stub<Brarito.Rental.Model.Health.IHealthServices>.Of((name, args) =>
            {
                lock (calls)
                    calls.Add(name + " " + string.Join(",", args));
                return null;
            }));
            try
            {
                Assert.Equal(HttpStatusCode.OK, Send("POST", "/api/health/alert").Item1);
                Assert.StartsWith("SendAlert 1001,QLM,TestSubAlertType,", Assert.Single(calls));
            }
            finally
            {
                ServiceLocator.Instance.RemoveService(typeof(IStoreServices));
                ServiceLocator.Instance.RemoveService(typeof(Brarito.Rental.Model.Health.IHealthServices));
            }
        }

        [Fact]
        public void UnknownRouteIsNotFound()
        {
            Assert.Equal(HttpStatusCode.NotFound, Send("GET", "/api/enginecore/nothing").Item1);
        }

        private (HttpStatusCode, string) Send(string method, string path)
        {
            var request = (HttpWebRequest)WebRequest.Create(m_baseUrl + path);
            request.Method = method;
            if (method == "POST")
            {
                // Mono's self-host leaves a POST without a content type unanswered.
                request.ContentType = "application/json";
                request.ContentLength = 0;
                request.GetRequestStream().Close();
            }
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
}
