using System;
using System.IO;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Xunit;

namespace Brarito.Tests.RentalApplication
{
    /// <summary>
    /// The bundles that ship beside the engine made the running application while the rental application runs.
    /// </summary>
    [Collection("Kiosk engine")]
    public class BundleApplicationTests : IClassFixture<RentalApplicationTests.RentalApplication>
    {
        private readonly RentalApplicationTests.RentalApplication m_application;

        public BundleApplicationTests(RentalApplicationTests.RentalApplication application)
        {
            m_application = application;
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Bundles");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(application.m_dataPath, "Bundles", file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
        }

        [Fact]
        public void LoadControlPanelCommandMakesTheControlPanelTheRunningApplicationAtItsLogin()
        {
            Brarito.KioskEngine.Kernel.KernelService.Instance.ExecuteChunk("kernel.start_the_rental_application()");
            new Brarito.UpdateServices.KernelExtension.EngineCommand().LoadControlPanel(null);
            RunOnce();

            Assert.Equal("Control Panel Application", ServiceLocator.Instance.GetService<IResourceBundleService>().CurrentBundleName);
            Assert.Equal("control_panel_login_view", ServiceLocator.Instance.GetService<IViewService>().Peek());
        }

        [Fact]
        public void FieldMaintenanceBundleStartsAtItsMenuWhichShowsThePlanogramsOfTheClientService()
        {
            string folder = Path.Combine(m_application.m_clientServiceData, "Planograms");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Endcap_" + DateTime.Now.AddDays(-1).ToString("MMMd", System.Globalization.CultureInfo.InvariantCulture) + ".xps"), "");

            ServiceLocator.Instance.GetService<IResourceBundleService>().Activate("Field Maintenance Application", "*");
            RunOnce();

            var views = ServiceLocator.Instance.GetService<IViewService>();
            Assert.Equal("main_menu_view", views.Peek());
            // the menu's Planograms choice (its control is WPF, not made under Mono)
            Brarito.Rental.Services.OrchestrationService.ViewShow("select_planogram_view");
            Assert.Equal("select_planogram_view", views.Peek());
            var planograms = ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Planogram;
            Assert.Contains("Endcap", planograms.GetActivePlanograms().Select(p => p.Name));
        }

        [Fact]
        public void RentalBundleStartsTheMessageQueuesWorker()
        {
            var queue = ServiceLocator.Instance.GetService<IQueueService>();
            queue.StopQueueWorker();

            ServiceLocator.Instance.GetService<IResourceBundleService>().Activate("Rental Application", "*");
            try
            {
                RunOnce();

                Assert.True(queue.IsWorkerStarted());
            }
            finally
            {
                // the stand-in card reader is never valid: the running rental application went into maintenance mode,
                // which another application leaves
                ServiceLocator.Instance.GetService<IResourceBundleService>().Activate("Field Maintenance Application", "*");
                RunOnce();
                ServiceLocator.Instance.GetService<Brarito.Rental.Model.IApplicationState>().RemoveMaintenanceModeReason(Brarito.Rental.Model.MaintenanceModeSource.CardReader);
            }
        }

        /// <summary>
        /// One pass of the engine's run loop: the application of the bundle made active starts, then the run ends.
        /// </summary>
        private void RunOnce()
        {
            string script = Path.Combine(m_application.m_dataPath, "once.lua");
            File.WriteAllText(script, "");
            m_application.m_engine.ShutDown();
            Assert.Equal(0, m_application.m_engine.Run(script, Console.Error));
        }
    }
}
