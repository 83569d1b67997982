/*
 * Drives the update services host against the real process-wide services. Each test instance gets
 * its own temp data directory, with a MachineSettingsStore and the kernel function registry
 * registered in ServiceLocator. Tests write the settings the host or proxy reads, then call Load,
 * PreLoad or Reset. After that they either exchange single lines with the host's TCP listener
 * through Send, or run Lua chunks through KernelService once StartKernel has registered the
 * functions. Settings must be written before the component that reads them is loaded. Dispose
 * removes the services the tests add and deletes the directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Kernel;
using Brarito.UpdateServices.KernelExtension;
using Brarito.UpdateServices.Proxy;
using Brarito.UpdateServices.Proxy.ComponentModel;
using Xunit;

namespace Brarito.Tests.UpdateServices
{
    /// <summary>
    /// The update services kernel extension (007) as the engine drives it: its IPC listener, and the kernel
    /// functions (006) it registers, over the configuration client and the update manager proxy (035).
    /// </summary>
    [Collection("Kiosk engine")]
    public class UpdateServicesTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits without dashes, giving each test instance a
        /// directory no other instance uses.
        /// </summary>
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "update-services-tests-" + Guid.NewGuid().ToString("N"));
        private readonly MachineSettingsStore m_settings;
        private readonly UpdateServicesHost m_host = new UpdateServicesHost();

        public UpdateServicesTests()
        {
            m_settings = new MachineSettingsStore(m_dataPath);
            ServiceLocator.Instance.AddService(typeof(IMachineSettingsStore), m_settings);
            ServiceLocator.Instance.AddService(typeof(IKernelFunctionRegistryService), KernelFunctionRegistryService.Instance);
        }

        public void Dispose()
        {
            // Removes the services a test may have added through StartListener, the proxy, the
            // configuration service or the preference service. It then deletes the data directory
            // recursively, including any system.json a test wrote.
            foreach (Type service in new[] { typeof(IPreferenceService), typeof(IMachineSettingsStore), typeof(IConfigurationService), typeof(IUpdateManagerService) })
                ServiceLocator.Instance.RemoveService(service);
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void EnginePingOverTcpGetsAnAnswerWithoutErrors()
        {
            int port = StartListener();
            // A known command answers with empty CommandMessages and Errors. The unknown "engine
            // pong" yields an error carrying code IPC0001.
            Assert.Equal("{\"CommandMessages\":[],\"Errors\":[]}", Send(port, "engine ping"));
            Assert.Contains("\"Code\":\"IPC0001\"", Send(port, "engine pong"));
        }

        [Fact]
        public void EngineShutdownOverTcpFlagsASafeShutdownWhenTheEngineCantStopNow()
        {
            // This engine's CanShutDown returns false, so the shutdown command must take the
            // FlagForSafeShutdown path. Calls then holds exactly "flagged" and not "shut down".
            var engine = new EngineApplication();
            ServiceLocator.Instance.AddService(typeof(IEngineApplication), engine);
            try
            {
                Assert.Equal("{\"CommandMessages\":[],\"Errors\":[]}", Send(StartListener(), "engine shutdown"));
                Assert.Equal("flagged", engine.Calls);
            }
            finally
            {
                // Removed in finally because Dispose does not remove IEngineApplication, and a
                // leftover registration would reach later tests.
                ServiceLocator.Instance.RemoveService(typeof(IEngineApplication));
            }
        }

        /// <summary>
        /// The URL must be in the settings store before Load, because that is when the host reads
        /// it to start its listener. Load returning no errors is asserted, so a failed start stops
        /// the test here.
        /// </summary>
        private int StartListener()
        {
            int port = FreePort();
            m_settings.SetValue("Local Services\\Update Services", "KioskEngineServiceUrl", "rcp://localhost:" + port);
            ServiceLocator.Instance.AddService(typeof(IPreferenceService), new Brarito.KioskEngine.Environment.PreferenceService());
            Assert.Empty(m_host.Load());
            return port;
        }

        [Fact]
        public void LuaReadsTheConfigurationValueInForceNow()
        {
            // Three versions of BurnInTimeout are written. The first lies in a window that has
            // already closed, the second has started and has no expiry, and the third starts far
            // in the future. Only the second is in force, so 600000 is expected.
            string file = Path.Combine(m_dataPath, "system.json");
            Directory.CreateDirectory(m_dataPath);
            File.WriteAllText(file, "[" +
                Setting("1800000", "2000-01-01", "2001-01-01") + "," + Setting("600000", "2001-01-01", null) + "," +
                Setting("5", "2999-01-01", null) + "]");
            // PreLoad runs before the file is added to ConfigurationService under name "system"
            // and category "General". Lua then looks it up by those names.
            Assert.Empty(m_host.PreLoad());
            Assert.Empty(ConfigurationService.Instance.Add("system", file, "General"));
            StartKernel();

            var results = KernelService.Instance.ExecuteChunk(
                "local d = kernel.config_getsettingdata('system', 'General', 'BurnInTimeout')\n" +
                "return kernel.config_getvalue('system', 'General', 'BurnInTimeout'), d.value, d.datatype, kernel.config_getvalue('system', 'General', 'None')");
            // The Lua number is normalized with Convert.ToInt64. d.value keeps the string form
            // "600000" and d.datatype the declared type name. An unknown setting name comes back
            // as nil, which arrives as null.
            Assert.Equal(600000L, Convert.ToInt64(results[0]));
            Assert.Equal("600000", results[1]);
            Assert.Equal("System.Int32", results[2]);
            Assert.Null(results[3]);
        }

        [Fact]
        public void UnreachableUpdateManagerGivesErrorsToLuaInsteadOfThrowing()
        {
            // Nothing listens on this port, and the timeout is 2000 ms. Initialize still returns
            // no errors, so the failure shows up only when Lua calls the proxy.
            m_settings.SetValue("Remote Services\\Store Services", "UpdateManagerServiceURL", "rcp://localhost:" + FreePort());
            m_settings.SetValue("Remote Services\\Store Services", "UpdateManagerServiceTimeout", 2000);
            Assert.Empty(UpdateManagerServiceProxy.Instance.Initialize());
            StartKernel();

            var results = KernelService.Instance.ExecuteChunk(
                "local r = kernel.updmgrsvc_getdownloads()\nreturn r.success, r.errors.IPC0003, #r.downloads");
            Assert.Equal(false, results[0]);
            Assert.StartsWith("Unable to reach the service at rcp://localhost:", (string)results[1]);
            Assert.Equal(0L, Convert.ToInt64(results[2]));
        }

        [Fact]
        public void LuaPublishesSubscriptionAndReadsItsStateFromTheUpdateManager()
        {
            int port = FreePort();
            m_settings.SetValue("Remote Services\\Store Services", "UpdateManagerServiceURL", "rcp://localhost:" + port);
            Assert.Empty(UpdateManagerServiceProxy.Instance.Initialize());
            StartKernel();
            // Starts UpdateManagerService.exe under mono from the test's base directory on the
            // chosen port. Standard output is redirected so the test can wait for its first line.
            var start = new ProcessStartInfo("mono", "UpdateManagerService.exe rcp://localhost:" + port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process service = Process.Start(start))
            {
                try
                {
                    // Blocks until the service prints its "Listening" line, so the Lua calls below
                    // do not race its startup.
                    Assert.StartsWith("Listening", service.StandardOutput.ReadLine());
                    var results = KernelService.Instance.ExecuteChunk(
                        "local p = kernel.updmgrsvc_forcesubscriptionpublish()\nlocal s = kernel.updmgrsvc_getsubscriptionstate()\n" +
                        "return p.success, s.success, s.state, s.last_run");
                    Assert.Equal(new object[] { true, true, "Idle" }, new[] { results[0], results[1], results[2] });
                    // last_run must fall within a minute of now, which shows the forced publish
                    // just ran on the service.
                    Assert.True(DateTime.Now - DateTime.Parse((string)results[3]) < TimeSpan.FromMinutes(1));
                }
                finally
                {
                    // Killed in finally so the service process never outlives the test, even when
                    // an assert fails.
                    service.Kill();
                }
            }
        }

        /// <summary>
        /// Order matters. The kernel is initialized, the registry is cleared of earlier functions,
        /// the host's Reset registers its functions again, and only then is the registry's list
        /// handed to the kernel.
        /// </summary>
        private void StartKernel()
        {
            KernelService.Instance.Initialize();
            KernelFunctionRegistryService.Instance.Reset();
            Assert.Empty(m_host.Reset());
            KernelService.Instance.RegisterFunctions(KernelFunctionRegistryService.Instance.GetKernelFunctions());
        }

        /// <summary>
        /// Doubled braces are literal braces in string.Format. ExpireTime becomes a bare null when
        /// expire is null and a quoted string otherwise. For example, Setting("5", e, null) ends
        /// with "ExpireTime":null}.
        /// </summary>
        private static string Setting(string value, string effective, string expire)
        {
            return string.Format("{{\"CategoryName\":\"General\",\"SettingName\":\"BurnInTimeout\",\"SettingDataType\":\"System.Int32\",\"Value\":\"{0}\",\"EffectiveTime\":\"{1}\",\"ExpireTime\":{2}}}",
                value, effective, expire == null ? "null" : "\"" + expire + "\"");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Connects, writes one command line and returns the one reply line. A SocketException is
        /// retried after 100 ms while attempt is below 50, about five seconds, since the listener
        /// may not be accepting yet. On the 50th failure the filter is false and the exception
        /// propagates.
        /// </summary>
        private static string Send(int port, string command)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (var client = new TcpClient("localhost", port))
                    using (var reader = new StreamReader(client.GetStream()))
                    using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true })
                    {
                        writer.WriteLine(command);
                        return reader.ReadLine();
                    }
                }
                catch (SocketException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Records ShutDown and FlagForSafeShutdown calls by appending to Calls. It refuses both
        /// restart and shutdown, and runs host updates inline on the calling thread.
        /// </summary>
        private class EngineApplication : IEngineApplication
        {
            public string Calls = "";
            public string DataPath => null;
            public string RunningPath => null;
            public bool AppStarting => false;
            public bool CanRestart() => false;
            public bool CanShutDown() => false;
            public void ShutDown() => Calls += "shut down";
            public void FlagForSafeShutdown() => Calls += "flagged";
            public void ThreadSafeHostUpdate(System.Windows.Forms.MethodInvoker update) => update();
        }
    }
}
