/*
 * Runs the HAL service inside this test process once, on an emulated controller configured by the
 * XML in the constructor. The kiosk engine is started for each test so its proxy, kernel functions
 * and IPC clients reach that service. Jobs are driven through the engine's IHardwareService proxy,
 * through Lua chunks run by KernelService, or through a HAL client on the service's IPC endpoint.
 * Outcomes are read from the job status, from RESULT lines, or from the controller's deck and
 * counter managers. ShowDisc sets what the camera sees.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Brarito.HAL.Service;
using Brarito.HardwareServices.Proxy;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.IPC.Framework;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Kernel;
using Brarito.Lua;
using Brarito.Tests.HAL;
using Xunit;

namespace Brarito.Tests.HardwareServices
{
    /// <summary>
    /// The HAL service started in this process on the emulated controller of the HAL tests, reached by the engine
    /// as its start builds it: the hardware services extension (025), its proxy (026) and its kernel (024).
    /// </summary>
    [Collection("Kiosk engine")]
    public class HalServiceTests : IDisposable
    {
        /// <summary>
        /// Static, so the HAL service starts once per process. It is checked under a lock on the
        /// type because xUnit creates a new instance for every test.
        /// </summary>
        private static bool s_halStarted;
        /// <summary>
        /// A new folder for each test instance, deleted in Dispose; tests that need it create it
        /// themselves.
        /// </summary>
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "hal-service-tests-" + Guid.NewGuid().ToString("N"));

        public HalServiceTests()
        {
            lock (typeof(HalServiceTests))
            {
                if (!s_halStarted)
                {
                    HalSetUp.Ensure();
                    // Deck 2 holds the VMZ zone in slots 8 to 10, and deck 3 is marked IsQlm.
                    // HardwareStateIsReadFromTheEmulatedMachine expects MaxDeck 2 and MaxSlot 10
                    // from this setup.
                    HalService.Start(HalSetUp.Xml($"<Hal><Controller DataDirectory='{HalSetUp.DataDirectory}' KioskLogsPath='{HalSetUp.DataDirectory}' Mode='Emulated' MerchandizingMode='VMZ_Gen2' />"
                        + "<Decks><Deck Number='1' NumberOfSlots='10' /><Deck Number='2' NumberOfSlots='10' SellThruSlots='1,2' /><Deck Number='3' NumberOfSlots='5' IsQlm='true' /></Decks>"
                        + "<VMZ><Zone Name='VMZ' Deck='2' StartSlot='8' EndSlot='10' /></VMZ><Camera Plugin='DirectShow' Implementor='Slim' WakeupPause='0' /></Hal>"));
                    s_halStarted = true;
                }
            }
            KioskEngine.Engine.Start(m_dataPath);
            // The engine's update services extension sets the command assemblies of this process; the HAL's go beside them.
            CommandRepository.AssemblyPatterns = CommandRepository.AssemblyPatterns.Concat(new[] { "Brarito.HAL.Service.exe" }).ToArray();
        }

        public void Dispose()
        {
            // Stops the engine's queue worker before the per-test data folder is deleted.
            ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        private static IHardwareService Proxy
        {
            get { return ServiceLocator.Instance.GetService<IHardwareService>(); }
        }

        [Fact]
        public void ProxyRunsACompiledProgramAsAJobOfTheHal()
        {
            Directory.CreateDirectory(m_dataPath);
            string script = Path.Combine(m_dataPath, "stamp job.hs");
            File.WriteAllText(script, "TIMESTAMP\n");
            // Compile returns an empty error list on success and registers the script under the
            // name stamp, which ScheduleJob then refers to.
            Assert.Empty(HardwareService.Instance.Compile(script, "stamp"));
            string jobId;
            // Scheduling returns an empty error list and hands back the new job's ID through
            // jobId.
            Assert.Empty(Proxy.ScheduleJob("stamp", "test", false, "High", null, new ReadOnlyCollection<object>(new object[] { "disc 7" }), null, null, true, out jobId));
            IHardwareJob job = null;
            // Polls up to 50 times at 100 ms, about five seconds, re-reading the job list until
            // the job with that ID reports Completed.
            for (int i = 0; i < 50 && (job == null || job.Status != "Completed"); i++)
            {
                Thread.Sleep(100);
                ReadOnlyCollection<IHardwareJob> jobs;
                Assert.Empty(Proxy.GetHardwareJobs(out jobs));
                job = jobs.FirstOrDefault(j => j.ID == jobId);
            }
            Assert.Equal("Completed", job.Status);
            Assert.Equal("stamp", job.ProgramName);
        }

        [Fact]
        public void ScriptWithAnUnknownInstructionDoesNotCompile()
        {
            Directory.CreateDirectory(m_dataPath);
            string script = Path.Combine(m_dataPath, "bad.hs");
            File.WriteAllText(script, "TIMESTAMP\nNOSUCH 1\n");
            // The unknown instruction fails compilation with C001; since the compile failed,
            // scheduling bad then fails with the single error S001.
            Assert.Equal("C001", Assert.Single(HardwareService.Instance.Compile(script, "bad")).Code);
            string jobId;
            Assert.Equal("S001", Assert.Single(Proxy.ScheduleJob("bad", null, false, "High", null, new ReadOnlyCollection<object>(new object[0]), null, null, true, out jobId)).Code);
        }

        [Fact]
        public void LuaReadsTheErrorsOfAFinishedJob()
        {
            // The helper runs NOSUCH 1 immediately. The Lua call still returns success true, and
            // the first entry of its results table carries the job's error code C001.
            var job = (LuaTable)KernelService.Instance.ExecuteChunk("return kernel.hardwaregetjoberrors('" + ImmediateJobWithAnError() + "')")[0];
            var first = (LuaTable)((LuaTable)job["results"])[1];
            Assert.Equal(true, job["success"]);
            Assert.Equal("C001", first["code"]);
        }

        private static string ImmediateJobWithAnError()
        {
            Brarito.HAL.Client.HardwareJob job;
            new Brarito.HAL.Client.HardwareService(IPCProtocol.Parse("rcp://localhost:7001")).ExecuteImmediate("NOSUCH 1", out job);
            return job.ID;
        }

        private static readonly Brarito.HAL.Client.HardwareService Client = new Brarito.HAL.Client.HardwareService(IPCProtocol.Parse("rcp://localhost:7001"));

        /// <summary>
        /// Schedules a program through the HAL client, resumes it and waits for its end; its RESULT lines.
        /// </summary>
        private static Brarito.HAL.Client.ProgramResult[] Run(Func<Brarito.HAL.Client.HardwareJobSchedule, Brarito.HAL.Client.HardwareJob> schedule)
        {
            // The callback gets a fresh HardwareJobSchedule and must return the job it created,
            // which Run then resumes.
            Brarito.HAL.Client.HardwareJob job = schedule(new Brarito.HAL.Client.HardwareJobSchedule());
            Assert.True(job.Resume().Success);
            // Polls every 50 ms, at most 100 times, while the status is Initial, Suspended or
            // Running. GetJob replaces job with a fresh copy each time, so Status is re-read.
            for (int i = 0; i < 100 && (job.Status == Brarito.HAL.Client.HardwareJobStatus.Initial || job.Status == Brarito.HAL.Client.HardwareJobStatus.Suspended || job.Status == Brarito.HAL.Client.HardwareJobStatus.Running); i++)
            {
                Thread.Sleep(50);
                Client.GetJob(job.ID, out job);
            }
            Brarito.HAL.Client.ProgramResult[] results;
            job.GetResults(out results);
            return results;
        }

        /// <summary>
        /// The disc before the stand-in camera: a picture of its data matrix code.
        /// </summary>
        private void ShowDisc(string barcode)
        {
            Directory.CreateDirectory(m_dataPath);
            string scene = Path.Combine(m_dataPath, "disc.png");
            // Encodes the barcode as a 200 by 200 data matrix with a margin of 4 and saves it as
            // PNG.
            var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.DATA_MATRIX, Options = { Width = 200, Height = 200, Margin = 4 } };
            using (var picture = writer.Write(barcode))
                picture.Save(scene, System.Drawing.Imaging.ImageFormat.Png);
            Brarito.DirectShow.StandInDevice.Scene = scene;
        }

        private static string IdAt(Brarito.HAL.Client.ProgramResult result)
        {
            // Reads the inventory straight from the controller's decks manager at the deck and
            // slot the result names.
            return Brarito.HAL.Controller.Framework.DecksManager.Instance.GetDeck(result.Deck).GetIdForSlot(result.Slot);
        }

        [Fact]
        public void ReturnPutsTheDiscTheCameraReadsInAnEmptySlotAndVendEmptiesItAgain()
        {
            // A random barcode, D plus the first 8 hex digits of a GUID, keeps this disc apart
            // from those earlier tests left in the inventory.
            string barcode = "D" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ShowDisc(barcode);
            Brarito.HAL.Client.HardwareJob job;
            var returned = Run(s => { Client.Return(s, out job); return job; }).Single(r => r.Code == "ItemReturned");
            Assert.Equal(barcode, returned.ItemID.Barcode);
            Assert.Equal(barcode, IdAt(returned));

            // The Vends counter is read first, so the check below is relative to what earlier
            // tests left.
            int before = Brarito.HAL.Controller.Framework.CounterManager.Instance.Find("Vends").Value;
            var vended = Run(s => { Client.Vend(new[] { barcode }, s, out job); return job; }).Single(r => r.Code == "ItemVended");
            // The vend must take the disc from the very slot the return used, and that slot then
            // reads EMPTY.
            Assert.Equal((returned.Deck, returned.Slot), (vended.Deck, vended.Slot));
            Assert.Equal("EMPTY", IdAt(vended));
            Assert.Equal(before + 1, Brarito.HAL.Controller.Framework.CounterManager.Instance.Find("Vends").Value);
        }

        [Fact]
        public void HardSyncReadsAnUnknownDiscIntoTheInventory()
        {
            Brarito.HAL.Client.HardwareJob job;
            // ReturnUnknown takes a time in the sortable s format; the disc it puts in is recorded
            // as UNKNOWN until a sync reads it.
            var unknown = Run(s => { Client.ReturnUnknown(s, DateTime.Now.ToString("s"), out job); return job; }).Single(r => r.Code == "ItemReturned");
            Assert.Equal("UNKNOWN", IdAt(unknown));
            ShowDisc("SYNC42");
            // The range covers only this one location: deck from and to the same deck, slot from
            // and to the same slot.
            var range = new Brarito.HAL.Client.SyncRange(unknown.Deck, unknown.Deck, new Brarito.HAL.Client.SlotRange(unknown.Slot, unknown.Slot));
            var synced = Run(s => { Client.HardSync(range, s, out job); return job; }).Single(r => r.Code == "InventoryState");
            Assert.Equal("SYNC42", synced.ItemID.Barcode);
            Assert.Equal("SYNC42", IdAt(unknown));
        }

        [Fact]
        public void SyncOfTwoLocationsFromLuaReachesTheHalAtTheirDeckAndSlot()
        {
            // The Lua function schedules the job and returns its ID under job_id. Run gets a
            // callback that ignores the new schedule and returns that job, so it only resumes it
            // and waits.
            var scheduled = (LuaTable)KernelService.Instance.ExecuteChunk("return kernel.hardwaresynclocations(nil, nil, 'sync', {}, { { deck = 1, slot = 4 }, { deck = 2, slot = 6 } })")[0];
            Assert.Equal(true, scheduled["success"]);
            Brarito.HAL.Client.HardwareJob job;
            Client.GetJob((string)scheduled["job_id"], out job);
            // The assertion below also checks order: the first location given in Lua must come
            // back first.
            var synced = Run(s => job).Where(r => r.Code == "InventoryState").Select(r => (r.Deck, r.Slot));
            Assert.Equal(new[] { (1, 4), (2, 6) }, synced);
        }

        [Fact]
        public void ControllerConfigAskedWhileSoftSyncJobsRunIsAnsweredAndTheJobsComplete()
        {
            // what every engine start asks, from another client, while soft-sync jobs read and write the inventory
            var answers = new System.Collections.Concurrent.ConcurrentBag<CommandResult>();
            bool syncing = true;
            // Uses its own IPC client with a 20 second timeout and keeps asking for the controller
            // config until syncing is cleared. Volatile reads and writes make the flag change
            // visible across threads.
            var asker = new Thread(() =>
            {
                var service = new IPCServiceClient(IPCProtocol.Parse("rcp://localhost:7001"), 20000);
                while (Volatile.Read(ref syncing))
                    answers.Add(service.ExecuteCommand("config get controller"));
            });
            asker.Start();
            Brarito.HAL.Client.HardwareJob job;
            // Three soft syncs run one after another, each waited for by Run, while the asker
            // thread keeps sending commands.
            var synced = Enumerable.Range(0, 3).SelectMany(i => Run(s => { Client.SoftSync(s, out job); return job; })).ToList();
            Volatile.Write(ref syncing, false);
            asker.Join();

            Assert.Contains(synced, r => r.Code == "SoftSync");
            Assert.NotEmpty(answers);
            // Every answer collected during the syncs must have come back without errors.
            Assert.All(answers, answer => Assert.Empty(answer.Errors));
        }

        [Fact]
        public void ConfigSetIsReadBackByConfigGet()
        {
            var service = new IPCServiceClient(IPCProtocol.Parse("rcp://localhost:7001"), 5000);
            // Maintenance mode set through the client must read back as the text True through
            // config get.
            Assert.True(Client.NotifyMaintModeState(true).Success);
            Assert.Equal("True", service.ExecuteCommand("config get name: MaintenanceMode").CommandMessages.Single());
            Assert.False(Client.HasABEDevice);
            Assert.Equal("S004", service.ExecuteCommand("config get name: NoSuchSetting").Errors.Single().Code);
        }

        [Fact]
        public void CardReaderPageFillsItsValuesThroughTheViewServiceScheduler()
        {
            var page = new Brarito.HardwareServices.KernelExtension.CardReaderPage();
            // The loading panel is a private field, so it is read by reflection to watch the
            // page's state.
            var loading = (System.Windows.Forms.Control)typeof(Brarito.HardwareServices.KernelExtension.CardReaderPage)
                .GetField("panelLoadingData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
            // LoadValues shows the loading panel; it is hidden only once the engine's callback
            // service runs the pending callback. The test therefore pumps the service with
            // WaitForCallback and RunPending, up to 50 times.
            page.LoadValues(null);
            var callbacks = (Brarito.KioskEngine.Environment.CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
            Assert.True(loading.Visible);
            for (int i = 0; i < 50 && loading.Visible; i++)
            {
                callbacks.WaitForCallback(TimeSpan.FromMilliseconds(100));
                callbacks.RunPending();
            }
            Assert.False(loading.Visible);
        }

        [Fact]
        public void HardwareStateIsReadFromTheEmulatedMachine()
        {
            var state = ServiceLocator.Instance.GetService<IHardwareState>();
            Assert.Equal(2, state.MaxDeck);
            Assert.Equal(10, state.MaxSlot);
            Assert.True(state.VMZConfigured);
        }

        [Fact]
        public void LuaAsksTheHalSchedulerThroughTheHardwareKernel()
        {
            // With no job running, hardwareisbusy returns success true and the scheduler status
            // Idle under job_id.
            var result = (LuaTable)KernelService.Instance.ExecuteChunk("return kernel.hardwareisbusy()")[0];
            Assert.Equal(true, result["success"]);
            Assert.Equal("Idle", result["job_id"]);
        }

        [Fact]
        public void ServiceNotRunningGivesErrorsNotExceptions()
        {
            // Nothing answers at this URL, so proxy calls must return IPC0003 errors rather than
            // throw. The finally block restores the real URL so later tests in the collection
            // still reach the service.
            HardwareService.Instance.Url = "rcp://localhost:7009";
            try
            {
                string status;
                ErrorList errors = Proxy.GetSchedulerStatus(out status);
                Assert.Equal("IPC0003", Assert.Single(errors).Code);
                string jobId;
                Assert.Equal("IPC0003", Assert.Single(Proxy.CheckPicker(null, null, out jobId)).Code);
            }
            finally
            {
                HardwareService.Instance.Url = "rcp://localhost:7001";
            }
        }
    }
}
