/*
 * Runs Lua scripts through a fully started kiosk engine and checks their effects through Lua
 * globals and the engine's services. Each test gets a fresh temp data folder holding a system
 * configuration file, and the constructor starts the engine on it. Run writes the script to
 * test.lua there and runs it, collecting errors in m_errors; Chunk and Global then evaluate Lua
 * through KernelService. The services come from the static ServiceLocator, which is why these
 * tests sit in the non-parallel engine collection and Dispose stops the queue worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Kernel;
using Xunit;

namespace Brarito.Tests.Engine
{
    /// <summary>
    /// Lua scripts run through the engine as its start builds it (services, kernels, run loop).
    /// </summary>
    [Collection("Kiosk engine")]
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder for each test instance, so files from one test never reach
        /// another; Dispose deletes it.
        /// </summary>
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
        private readonly KioskEngine.Engine m_engine;
        /// <summary>
        /// Run sends the engine's error output here; assertions use it as their failure message,
        /// and SyntaxErrorReportsItsLine reads it.
        /// </summary>
        private readonly StringWriter m_errors = new StringWriter();

        public EngineTests()
        {
            Directory.CreateDirectory(Path.Combine(m_dataPath, "Configuration"));
            // A single setting in the JSON form read from Configuration/system.json:
            // BurnInTimeout, typed Int32, with value 1800000.
            // ConfigurationTheUpdateManagerDeliveredIsReadFromLua reads it back through Lua.
            File.WriteAllText(Path.Combine(m_dataPath, "Configuration", "system.json"),
                "[{\"CategoryName\":\"General\",\"SettingName\":\"BurnInTimeout\",\"SettingDataType\":\"System.Int32\",\"Value\":\"1800000\",\"EffectiveTime\":\"2020-01-01T00:00:00\"}]");
            // Start builds the services and kernels before any script runs; every Run in a test
            // reuses this same engine.
            m_engine = KioskEngine.Engine.Start(m_dataPath);
        }

        public void Dispose()
        {
            // The queue service is shared through the locator, so stopping its worker here keeps a
            // worker started by kernel.queuestartworker from outliving this test.
            ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void ScriptStoresAndReadsBackDataStoreValue()
        {
            // datastoreset takes a store, a table, a key and a value. The value is read back
            // through Lua, then by a new DataStoreService on the same folder, to show that another
            // instance sees it too.
            Assert.Equal(0, Run("kernel.datastoreset('kiosk', 'titles', 'last', 'Up')\nresult = kernel.datastoreget('kiosk', 'titles', 'last')"));
            Assert.Equal("Up", Global("result"));
            Assert.Equal("Up", new DataStoreService(m_dataPath).Get("kiosk", "titles", "last"));
        }

        [Fact]
        public void BundleActivatedFromLuaBecomesTheRunningApplicationServingItsResources()
        {
            // Bundles/<name>/<version> is the layout used here. titles.xml is served as the table
            // 'titles', and its count column becomes a number through the type attribute.
            string bundle = Path.Combine(m_dataPath, "Bundles", "Test Application", "1.2.0");
            Directory.CreateDirectory(Path.Combine(bundle, "scripts"));
            File.WriteAllText(Path.Combine(bundle, "titles.xml"), "<table><row><column name='title'>Up</column><column name='count' type='System.Int32'>3</column></row></table>");
            File.WriteAllText(Path.Combine(bundle, "scripts", "greet.lua"), "return 'hello ' .. kernel.gettable('titles')[1].title");
            // The startup script reads the table, runs another script from the bundle's scripts
            // folder and expands the product macros. applyunsafeshutdown then ends the run so that
            // Run returns.
            File.WriteAllText(Path.Combine(bundle, "startup.lua"), "count = kernel.gettable('titles')[1].count\ngreeting = kernel.executescript('greet')\n" +
                "product = kernel.expandmacros('${ProductName} ${ProductVersion}')\nkernel.applyunsafeshutdown()");

            // With '*' as the version, 1.2.0, the only version installed, is activated.
            Assert.Equal(0, Run("before = 1\nkernel.activatebundle('Test Application', '*')"));
            // before is nil afterwards, so activating the bundle replaced the Lua state that the
            // test script had set it in.
            Assert.Null(Global("before"));
            // A Lua number can come back as long or double, so it is converted before comparing.
            Assert.Equal(3L, Convert.ToInt64(Global("count")));
            Assert.Equal("hello Up", Global("greeting"));
            // The macros expand to the bundle's folder name and its version folder.
            Assert.Equal("Test Application 1.2.0", Global("product"));
        }

        [Fact]
        public void EngineWithoutScriptRunsTheDefaultBundlesStartupScript()
        {
            foreach (string name in new[] { "Other Application", "Main Application" })
            {
                Directory.CreateDirectory(Path.Combine(m_dataPath, "Bundles", name, "1.0.0"));
                File.WriteAllText(Path.Combine(m_dataPath, "Bundles", name, "1.0.0", "startup.lua"), "started = kernel.expandmacros('${ProductName}')\nkernel.applyunsafeshutdown()");
            }
            var settings = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
            settings.SetValue("Kiosk Engine", "DefaultBundle", "Other Application");

            // With no script file, Run starts the startup script of the bundle named by the Kiosk
            // Engine / DefaultBundle setting.
            Assert.Equal(0, m_engine.Run(null, m_errors));
            Assert.Equal("Other Application", Global("started"));

            // a default bundle that is not installed: the first installed
            settings.SetValue("Kiosk Engine", "DefaultBundle", "Other Aplication");
            Assert.Equal(0, m_engine.Run(null, m_errors));
            // 'Main Application' sorts before 'Other Application' and is the one started, although
            // its folder was created second.
            Assert.Equal("Main Application", Global("started"));
        }

        [Fact]
        public void BundleMadeTheRunningApplicationStaysUpUntilTheEngineIsShutDown()
        {
            Directory.CreateDirectory(Path.Combine(m_dataPath, "Bundles", "Idle Application", "1.0.0"));
            // This startup script neither shuts down nor waits, so only ShutDown can end the run
            // loop.
            File.WriteAllText(Path.Combine(m_dataPath, "Bundles", "Idle Application", "1.0.0", "startup.lua"), "started = true");
            // what the engine API's and the IPC's shutdown do, a second after the start
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // A one-shot timer calls ShutDown on a pool thread after 1000 ms; the using disposes
            // the timer only after Run has returned.
            using (new Timer(o => m_engine.ShutDown(), null, 1000, Timeout.Infinite))
                Assert.Equal(0, m_engine.Run(null, m_errors));

            Assert.Equal(true, Global("started"));
            // At least 1000 ms elapsed, so Run waited for ShutDown instead of returning when the
            // startup script finished.
            Assert.True(watch.ElapsedMilliseconds >= 1000, watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void EngineMakesItsDataFolderBeforeTheScriptWritesThere()
        {
            string fresh = Path.Combine(m_dataPath, "fresh");
            // A second engine on a folder that does not exist yet; Start or Run has to create it
            // before the script writes there.
            var engine = KioskEngine.Engine.Start(fresh);
            string file = Path.Combine(m_dataPath, "write.lua");
            File.WriteAllText(file, "kernel.writealltext(kernel.combinepaths('" + fresh + "', 'Profile.staged'), '{}')");

            Assert.Equal(0, engine.Run(file, m_errors));
            // m_errors is the failure message, so a failing run shows the engine's error output.
            Assert.True(File.Exists(Path.Combine(fresh, "Profile.staged")), m_errors.ToString());
        }

        [Fact]
        public void ActorCreatedByTheScriptIsFoundByItsTagInTheDefaultScene()
        {
            // # on nil would raise a Lua error and Run would not return 0, so looking up an unused
            // tag gives an empty table.
            Assert.Equal(0, Run("kernel.createactor('banner', false, 0, 0, 10, 10, 'x', nil, nil, nil, nil, nil, nil, nil, nil, nil, nil)\n" +
                "kernel.setactortag('banner', 'promo')\nfound = kernel.getactorsbytag('promo')[1]\nnone = #kernel.getactorsbytag('other')"));
            Assert.Equal("banner", Global("found"));
            Assert.Equal(0L, Convert.ToInt64(Global("none")));
        }

        [Fact]
        public void ShoppingSessionStartedFromLuaEndsCompleteOrAbandoned()
        {
            // sessionstartnew2 returns the new session's id. The first session is ended at once,
            // and the second is left open as the current session.
            Assert.Equal(0, Run("ended = kernel.sessionstartnew2('1001')\nkernel.sessionend2(ended)\nabandoned = kernel.sessionstartnew2('1001')"));
            var sessions = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            IShoppingSession abandoned = sessions.GetCurrentSession();
            // Abandon followed by End leaves the status Abandoned, so End does not overwrite it
            // with Complete.
            abandoned.Abandon("timed out");
            abandoned.End();

            // GetSession hands back the very object that GetCurrentSession returned.
            Assert.Same(sessions.GetSession((string)Global("abandoned")), abandoned);
            Assert.Equal(ShoppingSessionStatus.Abandoned, abandoned.Status);
            Assert.Equal(ShoppingSessionStatus.Complete, sessions.GetSession((string)Global("ended")).Status);
        }

        [Fact]
        public void ConfigurationTheUpdateManagerDeliveredIsReadFromLua()
        {
            // The Int32 setting arrives in Lua as a number; an unknown setting name gives nil,
            // which comes back as null.
            Assert.Equal(1800000L, Convert.ToInt64(Chunk("return kernel.config_getvalue('system', 'General', 'BurnInTimeout')")));
            Assert.Null(Chunk("return kernel.config_getvalue('system', 'General', 'NoSuchSetting')"));
        }

        [Fact]
        public void StaffAccountLocksAfterThreeFailedLogins()
        {
            // One good login, then three wrong passwords; after that the account is locked and
            // even the right password fails.
            Assert.Equal(0, Run("kernel.securitycreateuser('staff', 's3cret', 30)\nfirst = kernel.securityauthenticate('staff', 's3cret')\n" +
                "for i = 1, 3 do kernel.securityauthenticate('staff', 'wrong') end\nlocked = kernel.securityisaccountlocked('staff')\nafter = kernel.securityauthenticate('staff', 's3cret')"));
            Assert.Equal(true, Global("first"));
            Assert.Equal(true, Global("locked"));
            Assert.Equal(false, Global("after"));
        }

        [Fact]
        public void PreferencePageValueSavedOnOkIsLoadedWhenThePageOpensAgain()
        {
            var preferences = (PreferenceService)ServiceLocator.Instance.GetService<IPreferenceService>();
            PreferenceService.Page general = preferences.Pages.Single(p => p.Id == "UpdateServices_General");
            // The text box is a private field of the page's host control, so it is found by
            // reflection under this exact name, and renaming the field breaks this test.
            var url = (System.Windows.Forms.TextBox)general.Host.GetType().GetField("m_updateManagerServiceUrlTextBox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(general.Host);

            using (var window = OpenPage(preferences, general))
            {
                url.Text = "rcp://localhost:7014";
                // Clicking OK on the only FlowLayoutPanel's OK button does what a user would do
                // and sets DialogResult to OK.
                window.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().Single().Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick();
                Assert.Equal(System.Windows.Forms.DialogResult.OK, window.DialogResult);
            }
            // Changing the box after the window has closed, then seeing the saved value again,
            // shows that opening the page loads the value from storage instead of keeping the
            // control's last text.
            url.Text = "changed";
            using (OpenPage(preferences, general))
                Assert.Equal("rcp://localhost:7014", url.Text);
        }

        private static PreferenceWindow OpenPage(PreferenceService preferences, PreferenceService.Page page)
        {
            // Show creates the window's controls; then the tree node whose Tag is the page is
            // selected so that page is shown.
            var window = new PreferenceWindow(preferences);
            window.Show();
            var tree = window.Controls.OfType<System.Windows.Forms.TreeView>().Single();
            tree.SelectedNode = Flatten(tree.Nodes).Single(n => n.Tag == page);
            return window;
        }

        private static IEnumerable<System.Windows.Forms.TreeNode> Flatten(System.Windows.Forms.TreeNodeCollection nodes)
        {
            // Depth-first, with each node before its children, so a page at any depth of the tree
            // is found.
            return nodes.Cast<System.Windows.Forms.TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        [Fact]
        public void GoingBackFromTheSecondOfTwoViewsShowsTheFirst()
        {
            // Two views are pushed and shown, then the script goes back; one entry, Start, stays
            // on the stack, and it is also the last view shown.
            Assert.Equal(0, Run("kernel.pushview('Start')\nkernel.showview()\nkernel.pushview('Browse')\nkernel.showview()\nkernel.view_goback(nil, false)"));
            Assert.Equal("Start", Chunk("return kernel.peekview()"));
            Assert.Equal("Start", Chunk("return kernel.getlastshownview()"));
            Assert.Equal(1, ServiceLocator.Instance.GetService<IViewService>().ViewStackCount);
        }

        [Fact]
        public void PcallCatchesExceptionsOfDifferentKernelFunctionsOneAfterAnother()
        {
            // Each entry holds a kernel function and its arguments, and table.unpack spreads them
            // into pcall. The last entry repeats the first, so a failure is still caught after
            // other functions have failed in between.
            Assert.Equal(0, Run("local caught = 0\n" +
                "for _, call in ipairs({ { kernel.random, 5, 5 }, { kernel.dateadd, nil, 'x' }, { kernel.round, 'abc', 'x' }, { kernel.writealltext, '/nonexistent/dir/file', 'x' }, { kernel.random, 5, 5 } }) do\n" +
                "  if not pcall(table.unpack(call)) then caught = caught + 1 end\n" +
                "end\nresult = caught"));
            // All five calls must fail and be caught for the count to reach 5.
            Assert.Equal(5L, Convert.ToInt64(Global("result")));
        }

        [Fact]
        public void MessageEnqueuedFromLuaReachesItsProcessor()
        {
            // An accepting processor for the 'Return' type, registered with the queue service
            // before the worker starts.
            var processor = new Processor("Return", true);
            ServiceLocator.Instance.GetService<IQueueService>().RegisterMessageProcessorService(processor);
            // Adds this assembly's [KernelFunction] methods, such as enginetest.enqueue, to the
            // kernel so the script can call them.
            RegisterTestFunctions();
            Assert.Equal(0, Run("enginetest.enqueue('Return', 'disc 7')\nkernel.queuestartworker()"));
            // Processed is set from AfterMessageProcessed on the worker's thread; the 5 s limit
            // keeps a stuck worker from hanging the test.
            Assert.True(processor.Processed.Wait(5000));
            Assert.Equal("disc 7", processor.Text);
            // An accepted message has left the Return queue, so the count is 0.
            Assert.Equal(0L, Convert.ToInt64(Chunk("return #kernel.queuegetmessages('Return')")));
        }

        [Fact]
        public void MessageItsProcessorRefusesStaysQueued()
        {
            var processor = new Processor("Return", false);
            ServiceLocator.Instance.GetService<IQueueService>().RegisterMessageProcessorService(processor);
            RegisterTestFunctions();
            Assert.Equal(0, Run("enginetest.enqueue('Return', 'disc 8')\nkernel.queuestartworker()"));
            Assert.True(processor.Processed.Wait(5000));
            // A refused message stays in the queue, so exactly one is left.
            Assert.Equal(1L, Convert.ToInt64(Chunk("return #kernel.queuegetmessages('Return')")));
        }

        [Fact]
        public void TimerWithoutPeriodCallsItsLuaCallbackOnce()
        {
            // With nil as the period the callback runs once, so fired is exactly 1.
            Assert.Equal(0, Run("kernel.timercreate('once', 20, nil, function() fired = (fired or 0) + 1 end)"));
            Assert.Equal(1L, Convert.ToInt64(Global("fired")));
        }

        [Fact]
        public void RemovedRepeatingTimerDoesNotFireTheTicksItQueued()
        {
            // A 5 ms repeating timer, then a busy loop that lasts far longer than one period.
            // ticks staying nil shows no callback ran during the loop, and that ticks still
            // waiting after timerremove do not fire during the 200 ms wait.
            Assert.Equal(0, Run("kernel.timercreate('tick', 5, 5, function() ticks = (ticks or 0) + 1 end)\n" +
                "local spins = 0\nwhile spins < 3e7 do spins = spins + 1 end\n" +
                "kernel.timerremove('tick')\nkernel.timerwait(200)"));
            Assert.Null(Global("ticks"));
        }

        [Fact]
        public void UnsafeShutdownEndsTheRunWhileATimerRuns()
        {
            // The callback shuts down on its second tick, so the run ends with ticks at 2 and no
            // later tick runs.
            Assert.Equal(0, Run("kernel.timercreate('tick', 10, 10, function()\n ticks = (ticks or 0) + 1\n if ticks == 2 then kernel.applyunsafeshutdown() end\nend)"));
            Assert.Equal(2L, Convert.ToInt64(Global("ticks")));
        }

        [Fact]
        public void SyntaxErrorReportsItsLine()
        {
            // 'local = 2' is invalid Lua on the second line; Run returns 1 and names the script
            // and line in m_errors.
            Assert.Equal(1, Run("x = 1\nlocal = 2\n"));
            Assert.Contains("test.lua at line 2:", m_errors.ToString());
        }

        [KernelFunction(Name = "enginetest.enqueue")]
        internal static void Enqueue(string type, string text)
        {
            // The message data is a dictionary holding the text, which Processor reads back with
            // GetObjectFromMessageData.
            ServiceLocator.Instance.GetService<IQueueService>().Enqueue(100, type, new Dictionary<string, string> { { "Text", text } });
        }

        private static void RegisterTestFunctions()
        {
            KernelService.Instance.RegisterFunctions(KernelFunctionAttribute.GetKernelFunctionInfos(typeof(EngineTests).Assembly, "Tests"));
        }

        private int Run(string script)
        {
            // test.lua is the file name that the syntax-error message quotes; each Run overwrites
            // it.
            string file = Path.Combine(m_dataPath, "test.lua");
            Directory.CreateDirectory(m_dataPath);
            File.WriteAllText(file, script);
            return m_engine.Run(file, m_errors);
        }

        private static object Chunk(string chunk)
        {
            // Runs in the kernel's current Lua state, the one the last Run left, and gives the
            // first value returned.
            return KernelService.Instance.ExecuteChunk(chunk)[0];
        }

        private static object Global(string name)
        {
            // Reads a global by returning it; a global that was never set gives null.
            return Chunk("return " + name);
        }

        private sealed class Processor : IQueueMessageProcessorService
        {
            private readonly bool m_accept;

            public Processor(string type, bool accept)
            {
                SupportedMessageTypes = new List<string> { type };
                m_accept = accept;
            }

            public ManualResetEventSlim Processed { get; } = new ManualResetEventSlim();
            public string Text { get; private set; }
            public string Name => "Test";
            public bool IsDefault => false;
            public List<string> SupportedMessageTypes { get; }
            public BeforeMessageProcessingDelegate BeforeMessageProcessing => null;
            /// <summary>
            /// The result is m_accept: true lets the message leave the queue and false keeps it
            /// there, as the two queue tests check.
            /// </summary>
            public ProcessMessageDelegate ProcessMessage => OnProcessMessage;
            public MessageProcessedSuccessfullyDelegate MessageProcessedSuccessfully => null;
            /// <summary>
            /// Runs for accepted and refused messages alike, since both queue tests wait on
            /// Processed.
            /// </summary>
            public AfterMessageProcessedDelegate AfterMessageProcessed => (m, c) => Processed.Set();

            private bool OnProcessMessage(IMessage message, out IDictionary<string, object> response)
            {
                response = null;
                Text = ServiceLocator.Instance.GetService<IQueueService>().GetObjectFromMessageData<Dictionary<string, string>>(message)["Text"];
                return m_accept;
            }
        }
    }
}
