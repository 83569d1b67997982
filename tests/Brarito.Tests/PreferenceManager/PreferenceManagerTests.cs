using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Services.App;
using Xunit;

namespace Brarito.Tests.PreferenceManager
{
    /// <summary>
    /// The preference manager's (029) clients against the engine API as the engine start serves it and against the
    /// kiosk client service (013) started on its port.
    /// </summary>
    [Collection("Kiosk engine")]
    public class PreferenceManagerTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "preference-manager-tests-" + Guid.NewGuid().ToString("N"));
        private readonly KioskEngine.Engine m_engine;

        public PreferenceManagerTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            KioskEngineApiBaseClient.KioskEngineApiBaseUrl = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(m_dataPath);
            // The extensions' WinForms pages install WinForms' synchronization context, which nothing pumps here;
            // the test's awaits go on in the one they had.
            var context = SynchronizationContext.Current;
            m_engine = KioskEngine.Engine.Start(m_dataPath, KioskEngineApiBaseClient.KioskEngineApiBaseUrl);
            SynchronizationContext.SetSynchronizationContext(context);
            // Each request closes its connection, so that the engine API's server closes at once when the engine stops.
            var client = new HttpClient();
            client.DefaultRequestHeaders.ConnectionClose = true;
            ServiceLocator.Instance.AddService(typeof(IHttpService), new HttpService(LogHelper.Instance, client));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IHttpService));
            m_engine.ShutDown();
            ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public async Task StorePageValuesComeFromTheEngineCoreRoute()
        {
            var settings = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
            settings.SetValue("Store", "ID", "1234");
            settings.SetValue("Store", "RunInitialSync", true);

            Assert.Equal("1234", await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "ID", null));
            Assert.True(await KioskEngineApiEngineCoreClient.GetMachineSettingValue("Store", "RunInitialSync", false));
            Assert.Null(await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "InitialSyncType", null));
        }

        [Fact]
        public async Task ReservationClientListsWhatTheReservationServiceReturns()
        {
            var reservation = new Reservation { ReferenceNumber = "778", ReservationDetails = new ReservationDetails { ReferenceNumber = "778" } };
            reservation.ReservationDetails.HistoryTitleIds.Add(42);
            var answer = new GetReservationsResponse { Content = new List<IReservation> { reservation } };
            ServiceLocator.Instance.AddService(typeof(IReservationService), Stub<IReservationService>.Of((name, args) => name == "GetReservations" ? Task.FromResult(answer) : null));
            try
            {
                var listed = await KioskEngineApiReservationClient.GetReservations();

                Assert.True(listed.IsSuccessStatusCode);
                var only = Assert.Single(listed.Response.Content);
                Assert.Equal("778", only.ReferenceNumber);
                Assert.Equal(new List<int> { 42 }, only.ReservationDetails.HistoryTitleIds);
            }
            finally
            {
                ServiceLocator.Instance.RemoveService(typeof(IReservationService));
            }
        }

        [Fact]
        public async Task TestDataPropertyWrittenThroughTheUtilityIsReadBackFromTheClientService()
        {
            string data = Path.Combine(Path.GetTempPath(), "preference-manager-kcs-" + Guid.NewGuid().ToString("N"));
            using (StartClientService(data))
            {
                var utility = new TestDataUtility { CategoryName = "Tests" };
                var item = new TestDataReadPropertyItem("LoyaltyService.LiveCall", result => { }, () => { });
                await utility.ReadKCSTestDataProperties(new List<TestDataReadPropertyItem> { item });
                Assert.True(utility.ReadDataSucceeded);

                string error = "none";
                utility.UpdateUIErrorMessage = message => error = message;
                await utility.WriteKCSTestDataProperty("LoyaltyService.LiveCall", "False");
                await utility.ReadKCSTestDataProperties(new List<TestDataReadPropertyItem> { item });

                Assert.Null(error);
                Assert.Equal("False", item.ReadResult.PropertyValue);
            }
            // 013 names its folder "Data\\Test", which Mono's path mapping can't delete.
            Process.Start("rm", $"-rf \"{data}\"").WaitForExit();
        }

        /// <summary>
        /// 013 as built beside this repository, on its own port (9001), with test data on and its data in dataPath;
        /// stopped when disposed.
        /// </summary>
        internal static IDisposable StartClientService(string dataPath)
        {
            return Start("013_KioskClientServiceAPI/bin/Debug/net10.0/KioskClientService.API.dll",
                $"--AppSettings:DataFilePath=\"{dataPath}\" --KioskConfigurationSettings:TestData:TestDataEnabled=true", 9001);
        }

        /// <summary>
        /// The back-end stand-in (stubs/KioskBackEnd) on its own port (9010); stopped when disposed.
        /// </summary>
        internal static IDisposable StartBackEnd()
        {
            return Start("stubs/KioskBackEnd/bin/Debug/net10.0/KioskBackEnd.dll", "", 9010);
        }

        private static IDisposable Start(string program, string arguments, int port)
        {
            string dll = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../" + program));
            var start = new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(dll),
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var service = new ClientService(Process.Start(start));
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                try
                {
                    using (new TcpClient("localhost", port))
                        return service;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            service.Dispose();
            throw new TimeoutException(program + " did not start: " + service.Output);
        }

        private sealed class ClientService : IDisposable
        {
            private readonly Process m_process;

            public System.Text.StringBuilder Output { get; } = new System.Text.StringBuilder();

            public ClientService(Process process)
            {
                m_process = process;
                process.OutputDataReceived += (sender, e) => Output.AppendLine(e.Data);
                process.ErrorDataReceived += (sender, e) => Output.AppendLine(e.Data);
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public void Dispose()
            {
                if (!m_process.HasExited)
                    m_process.Kill();
                m_process.WaitForExit(10000);
                m_process.Dispose();
            }
        }
    }
}
