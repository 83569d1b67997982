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
using Brarito.Rental.Services.App;
using Xunit;

namespace Brarito.Tests.PreferenceManager
{
    /// <summary>
    /// The preference manager's (029) clients against the kiosk client service (013) started on its port; its engine
    /// API clients are tested in EngineApiTests against the engine program.
    /// </summary>
    [Collection("Kiosk engine")]
    public class PreferenceManagerTests : IDisposable
    {
        public PreferenceManagerTests()
        {
            ServiceLocator.Instance.AddService(typeof(IHttpService), new HttpService(LogHelper.Instance, new HttpClient()));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IHttpService));
        }

        [Fact]
        public async Task TestDataPropertyWrittenThroughTheUtilityIsReadBackFromTheClientService()
        {
            string data = Path.Combine(Path.GetTempPath(), "preference-manager-kcs-" + Guid.NewGuid().ToString("N"));
            using (StartClientService(data))
            {
                var utility = new TestDataUtility { CategoryName = "Tests" };
                // The item keeps its last read in ReadResult, so reading it again after the write
                // exposes the new value.
                var item = new TestDataReadPropertyItem("LoyaltyService.LiveCall", result => { }, () => { });
                await utility.ReadKCSTestDataProperties(new List<TestDataReadPropertyItem> { item });
                Assert.True(utility.ReadDataSucceeded);

                string error = "none";
                // error starts as none; the Null check below shows the callback was called with
                // null, meaning the write and read reported no error.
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
        internal static IDisposable StartClientService(string dataPath, string settings = "")
        {
            // Any extra settings are appended after the fixed arguments on the command line.
            return Start("KioskClientService.API/bin/Debug/net10.0/KioskClientService.API.dll",
                $"--AppSettings:DataFilePath=\"{dataPath}\" --KioskConfigurationSettings:TestData:TestDataEnabled=true {settings}", 9001);
        }

        /// <summary>
        /// The back-end stand-in (stubs/KioskBackEnd) on its own port (9010); stopped when disposed.
        /// </summary>
        internal static IDisposable StartBackEnd()
        {
            return Start("stubs/KioskBackEnd/bin/Debug/net10.0/KioskBackEnd.dll", "", 9010);
        }

        /// <summary>
        /// The engine program (its start, Brarito.KioskEngine.exe beside the tests) running the script, with the engine
        /// API on its port (9002) once the script printed "ready"; stopped when disposed.
        /// </summary>
        internal static IDisposable StartEngine(string script)
        {
            // Runs under mono rather than dotnet, and counts as started only once its output
            // contains ready.
            return Start("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Brarito.KioskEngine.exe"), $"\"{script}\"", 9002, "ready");
        }

        private static IDisposable Start(string program, string arguments, int port)
        {
            // Programs are looked up five folders above the test output directory.
            return Start("dotnet", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../" + program)), arguments, port, null);
        }

        private static IDisposable Start(string command, string dll, string arguments, int port, string ready)
        {
            // The DLL path is quoted ahead of the arguments and its folder is the working
            // directory. Both output streams are redirected so ClientService can collect them.
            var start = new ProcessStartInfo(command, $"\"{dll}\" {arguments}")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(dll),
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var service = new ClientService(Process.Start(start));
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                try
                {
                    // A refused connection throws SocketException, caught below. An open port
                    // whose output lacks the ready text also sleeps and retries.
                    using (new TcpClient("localhost", port))
                        lock (service.Output)
                            if (ready == null || service.Output.ToString().Contains(ready))
                            return service;
                    Thread.Sleep(200);
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            // On timeout the process is killed before throwing, and the message carries everything
            // it printed.
            service.Dispose();
            throw new TimeoutException(dll + " did not start: " + service.Output);
        }

        private sealed class ClientService : IDisposable
        {
            private readonly Process m_process;

            public System.Text.StringBuilder Output { get; } = new System.Text.StringBuilder();

            public ClientService(Process process)
            {
                m_process = process;
                // The handlers run on threads other than the waiting loop, so each line is
                // appended under a lock on Output.
                process.OutputDataReceived += (sender, e) => { lock (Output) Output.AppendLine(e.Data); };
                process.ErrorDataReceived += (sender, e) => { lock (Output) Output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public void Dispose()
            {
                // Kills the process only if it is still running, then waits up to 10 seconds for
                // it to exit before releasing it.
                if (!m_process.HasExited)
                    m_process.Kill();
                m_process.WaitForExit(10000);
                m_process.Dispose();
            }
        }
    }
}
