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
        public void FieldMaintenanceMenuShowsTheSelectedPlanogramOfTheClientServiceOrItsChooser()
        {
            string folder = Path.Combine(m_application.m_clientServiceData, "Planograms");
            Directory.CreateDirectory(folder);
            DateTime start = DateTime.Today.AddDays(-1);
            foreach (string name in new[] { "Endcap", "Aisle" })
                File.WriteAllText(Path.Combine(folder, name + "_" + start.ToString("MMMd", System.Globalization.CultureInfo.InvariantCulture) + ".xps"), "");

            ServiceLocator.Instance.GetService<IResourceBundleService>().Activate("Field Maintenance Application", "*");
            RunOnce();

            var views = ServiceLocator.Instance.GetService<IViewService>();
            Assert.Equal("main_menu_view", views.Peek());
            var menu = (Brarito.FMA.Models.MainMenuViewModel)Model("main_menu_view");
            // the menu's Planograms with none selected: the planogram view opens its chooser, whose Close, with none
            // chosen, goes back to the menu
            menu.SelectPlanogramCommand.Execute(null);
            Assert.Equal(new[] { "select_planogram_view", "show_planogram_view" }, new[] { views.Peek(), views.Peek(1) });
            ((Brarito.FMA.Models.SelectPlanogramViewModel)Model("select_planogram_view")).CloseCommand.Execute(null);
            Assert.Equal("main_menu_view", views.Peek());
            menu.SelectPlanogramCommand.Execute(null);
            var chooser = (Brarito.FMA.Models.SelectPlanogramViewModel)Model("select_planogram_view");
            Model("show_planogram_view");
            // a choice goes back to the planogram view, on the planogram chosen
            chooser.SelectCommand.Execute(chooser.Planograms.Single(p => p.Name == "Endcap"));
            Assert.Equal("show_planogram_view", views.Peek());
            // (its model is the controller's own type)
            object Member(string name) { object shown = Model("show_planogram_view"); return shown.GetType().GetProperty(name).GetValue(shown); }
            Assert.Equal(new object[] { "Endcap", start, Brarito.Rental.Model.Planogram.FileType.Xps_V1 }, new[] { "Name", "StartDate", "FileType" }.Select(Member));
            // its Select opens the chooser, where a second choice is shown in turn; its Close unwinds to the menu
            ((Brarito.Rental.UI.DynamicRoutedCommand)Member("SelectCommand")).Execute(null);
            Assert.Equal("select_planogram_view", views.Peek());
            chooser = (Brarito.FMA.Models.SelectPlanogramViewModel)Model("select_planogram_view");
            chooser.SelectCommand.Execute(chooser.Planograms.Single(p => p.Name == "Aisle"));
            Assert.Equal(new object[] { "show_planogram_view", "Aisle" }, new[] { views.Peek(), Member("Name") });
            ((Brarito.Rental.UI.DynamicRoutedCommand)Member("CloseCommand")).Execute(null);
            Assert.Equal("main_menu_view", views.Peek());
        }

        /// <summary>
        /// The model that a view's controller sets on its control, on a stand-in for the WPF control (not made under
        /// Mono) given to the view's frame, entered again when it is on top.
        /// </summary>
        private static object Model(string viewName)
        {
            var views = ServiceLocator.Instance.GetService<IViewService>();
            var frame = views.PeekViewFrameByName(viewName, out int depth);
            var scene = (Brarito.KioskEngine.Environment.Scene)ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");
            if (scene.GetWPFGridChild(frame.Id) == null)
            {
                scene.SetWPFGridChild(frame.Id, new System.Windows.Controls.UserControl());
                if (depth == 0)
                    views.EnterTopOfStock();
            }
            return scene.GetWPFGridChild(frame.Id).DataContext;
        }

        [Fact]
        public void ViewsCallbackNeedingWpfIsLoggedAndTheApplicationRunsOn()
        {
            RunOnce();
            Brarito.KioskEngine.Kernel.KernelService.Instance.ExecuteChunk("kernel.show_reservation_details_view(function() end)");
            var frame = ServiceLocator.Instance.GetService<IViewService>().PeekViewFrame();
            var details = ((Brarito.KioskEngine.Environment.Scene)ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default")).GetWPFGridChild(frame.Id);

            // its OK button, whose action reads the model through WPF's dispatcher (Mono lacks it), pressed while the engine runs
            RunOnce(((Brarito.Rental.UI.Models.ReservationDetailsViewModel)details.DataContext).ProcessOkayButtonClick);
        }

        [Fact]
        public void ShutdownRefusedMeanwhileIsCarriedOutWhenTheControlPanelHandsBackAndWhenTheSessionEnds()
        {
            var views = ServiceLocator.Instance.GetService<IViewService>();
            new Brarito.UpdateServices.KernelExtension.EngineCommand().LoadControlPanel(null);
            RunOnce();
            new Brarito.UpdateServices.KernelExtension.EngineCommand().ShutDown(null);
            Assert.True(ShutsDown(((Brarito.Rental.UI.Views.LoginInfo)views.PeekViewFrame().Parameter).CancelAction));

            RunOnce();
            // a rental session on help, then help's Back to the start view, which ends it
            Brarito.KioskEngine.Kernel.KernelService.Instance.ExecuteChunk("kernel.close_open_session_and_start_new_rental_session('shutdown') kernel.show_full_help_view()");
            new Brarito.UpdateServices.KernelExtension.EngineCommand().ShutDown(null);
            Assert.True(ShutsDown(((Brarito.Rental.Services.Controllers.HelpViewControllerParameters)views.PeekViewFrame().Parameter).GoBackAction));
        }

        /// <summary>Whether the action, run by the engine, shuts it down (Application.Exit closes the engine's form).</summary>
        private bool ShutsDown(Action action)
        {
            bool exited = false;
            RunOnce(() =>
            {
                action();
                exited = System.Windows.Forms.Application.OpenForms.Count == 0;
            });
            return exited;
        }

        [Fact]
        public void RentalBundleStartsTheMessageQueuesWorker()
        {
            var queue = ServiceLocator.Instance.GetService<IQueueService>();
            queue.StopQueueWorker();

            InRentalBundle(() => Assert.True(queue.IsWorkerStarted()));
        }

        [Fact]
        public void ReservedDiscIsNotReservedAgainUntilItsReservationIsCancelled()
        {
            var reservations = ServiceLocator.Instance.GetService<Brarito.Rental.Model.Reservation.IReservationService>();
            Brarito.Rental.Model.CreateReservationResponse Reserve(long number) => RentalApplicationTests.Pumped(reservations.CreateReservation(new Brarito.Rental.Model.Reservation.ReservationRequest
            {
                CardID = "card-2", ReferenceNumber = number, ReserveDate = DateTime.Now,
                Titles = new System.Collections.Generic.List<Brarito.Rental.Model.Reservation.ReservationRequestTitle>
                    { new Brarito.Rental.Model.Reservation.ReservationRequestTitle { ItemID = 1, TitleID = 102, ReservationType = Brarito.Rental.Model.Reservation.ReservationTitleType.Rental } }
            }));

            InRentalBundle(() =>
            {
                // the second title's one disc that no reservation holds
                Assert.Equal("B402", Assert.Single(Reserve(4001).Content.Items).Barcode);
                Assert.Equal(System.Net.HttpStatusCode.NotFound, Reserve(4002).StatusCode);
                Assert.True(RentalApplicationTests.Pumped(reservations.CancelReservation("4001")).Success);
                Assert.Equal("B402", Assert.Single(Reserve(4003).Content.Items).Barcode);
                RentalApplicationTests.Pumped(reservations.CancelReservation("4003"));
            });
        }

        /// <summary>
        /// The rental bundle made the running application while the action runs.
        /// </summary>
        private void InRentalBundle(Action action)
        {
            ServiceLocator.Instance.GetService<IResourceBundleService>().Activate("Rental Application", "*");
            try
            {
                RunOnce();
                action();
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
        /// One pass of the engine's run loop: the application of the bundle made active starts, then the callback (a
        /// button's action, say) runs, then the run ends.
        /// </summary>
        private void RunOnce(Action callback = null)
        {
            string script = Path.Combine(m_application.m_dataPath, "once.lua");
            File.WriteAllText(script, "");
            if (callback != null)
                m_application.m_engine.ThreadSafeHostUpdate(() => callback());
            m_application.m_engine.ShutDown();
            Assert.Equal(0, m_application.m_engine.Run(script, Console.Error));
        }
    }
}
