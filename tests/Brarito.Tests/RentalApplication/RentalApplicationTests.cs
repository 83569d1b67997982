/*
 * Runs the engine end to end with the rental application set up. Tests drive it mostly through Lua
 * chunks given to KernelService and check the outcome through services on ServiceLocator. The
 * RentalApplication fixture is built once for the class. It writes configuration, a staged profile
 * and a reservation into a temporary folder, starts the client service and back end helpers, then
 * starts the engine and seeds its cache. It snapshots the locator's registrations before the setup
 * chunk runs, and Dispose restores that snapshot. Because every test shares one engine, tests
 * restore in finally blocks what they change, and they wait for asynchronous answers by pumping
 * the engine's callback service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Kernel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services;
using Xunit;

namespace Brarito.Tests.RentalApplication
{
    /// <summary>
    /// The rental application as the engine start joins it: set up from Lua with the kiosk client service (013)
    /// running, on a profile, cache and reservation of two discs written into the engine's data folder.
    /// </summary>
    [Collection("Kiosk engine")]
    public class RentalApplicationTests : IClassFixture<RentalApplicationTests.RentalApplication>
    {
        /// <summary>
        /// The one engine set up for every test of the class; xUnit passes it to each instance.
        /// </summary>
        private readonly RentalApplication m_application;

        public RentalApplicationTests(RentalApplication application)
        {
            m_application = application;
        }

        /// <summary>The engine with the rental application set up, once for these tests.</summary>
        public sealed class RentalApplication : IDisposable
        {
            /// <summary>
            /// Engine data folder: configuration, the staged profile, reservations and, for the
            /// bundle tests, the copied bundles.
            /// </summary>
            internal readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "rental-application-tests-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Separate folder for the client service; tests create its Planograms subfolder and
            /// write planogram files there.
            /// </summary>
            internal readonly string m_clientServiceData = Path.Combine(Path.GetTempPath(), "rental-application-kcs-" + Guid.NewGuid().ToString("N"));
            private readonly IDisposable m_clientService;
            private readonly IDisposable m_backEnd;
            /// <summary>
            /// Started in the constructor after the data folder is filled; the bundle tests run it
            /// through its run loop.
            /// </summary>
            internal readonly KioskEngine.Engine m_engine;
            /// <summary>
            /// Copy of the locator's registrations made just before setup_the_rental_application
            /// adds the rental services; Dispose puts it back.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<Type, object> m_services;

            public RentalApplication()
            {
                // The Reservations folder must exist before R-1.dat is written into it.
                Directory.CreateDirectory(Path.Combine(m_dataPath, "Reservations"));
                // the configuration the update manager delivers: members may sign in
                Directory.CreateDirectory(Path.Combine(m_dataPath, "Configuration"));
                // Besides sign-in, points the fraud services setting at the local back end helper
                // that the tests also post stub answers to.
                File.WriteAllText(Path.Combine(m_dataPath, "Configuration", "system.json"),
                    "[{\"CategoryName\":\"Personalization\",\"SettingName\":\"EarlyIDEnabled\",\"SettingDataType\":\"System.Boolean\",\"Value\":\"True\",\"EffectiveTime\":\"2020-01-01T00:00:00\"}," +
                    "{\"CategoryName\":\"Fraud\",\"SettingName\":\"FraudServicesUrl\",\"SettingDataType\":\"System.String\",\"Value\":\"http://localhost:9010/fraud\",\"EffectiveTime\":\"2020-01-01T00:00:00\"}]");
                // Store 1001, taxed at a rental rate of 8, and two titles: 101 as a DVD and 102 as
                // a Blu-ray. The store number is the one passed to sessionstartnew2 and looked for
                // in the queued and sent messages, and the rate gives the 8 % of the cart totals
                // test.
                File.WriteAllText(Path.Combine(m_dataPath, "Profile.staged"), @"{ ""Stores"": { ""0"": { ""StoreId"": 1001, ""State"": ""IL"", ""RentalTaxRate"": 8 } },
      ""ProductTypes"": { ""1"": { ""ProductTypeId"": 1, ""ProductTypeName"": ""DVD"", ""ProductFamilyId"": 1 }, ""6"": { ""ProductTypeId"": 6, ""ProductTypeName"": ""Blu-ray"", ""ProductFamilyId"": 1 } },
      ""Titles"": { ""101"": { ""ProductId"": 101, ""ProductTypeId"": 1, ""LongName"": ""First"", ""SortName"": ""first"", ""Genres"": [] },
                  ""102"": { ""ProductId"": 102, ""ProductTypeId"": 6, ""LongName"": ""Second"", ""SortName"": ""second"", ""Genres"": [] } } }");
                // Reservation R-1 holds disc B101 of title 101 and disc B102 of title 102, so
                // populating a cart from it gives exactly those two barcodes.
                File.WriteAllText(Path.Combine(m_dataPath, "Reservations", "R-1.dat"), @"{ ""$type"": ""Brarito.Rental.Model.Reservation.DataFile.ReservationDataFile_V002, Brarito.Rental.Model"",
      ""ReferenceNumber"": ""R-1"", ""ReservationDetails"": { ""$type"": ""Brarito.Rental.Model.Reservation.ReservationDetails, Brarito.Rental.Model"",
      ""PricingSet"": { ""$type"": ""Brarito.Rental.Model.Pricing.PricingSet, Brarito.Rental.Model"", ""PriceRecords"": [
        { ""$type"": ""Brarito.Rental.Model.Pricing.PricingRecord, Brarito.Rental.Model"", ""TitleFamily"": ""Movie"", ""TitleType"": ""DVD"", ""InitialDays"": 1, ""InitialNight"": 1.99, ""ExtraNight"": 1.99 },
        { ""$type"": ""Brarito.Rental.Model.Pricing.PricingRecord, Brarito.Rental.Model"", ""TitleFamily"": ""Movie"", ""TitleType"": ""BluRay"", ""InitialDays"": 1, ""InitialNight"": 2.99, ""ExtraNight"": 2.99 } ] },
      ""ReservedTitles"": [
        { ""$type"": ""Brarito.Rental.Model.Reservation.ReservedTitle, Brarito.Rental.Model"", ""TitleId"": 101, ""Action"": ""Rent"", ""Barcode"": ""B101"" },
        { ""$type"": ""Brarito.Rental.Model.Reservation.ReservedTitle, Brarito.Rental.Model"", ""TitleId"": 102, ""Action"": ""Rent"", ""Barcode"": ""B102"" } ] } }");
                // The client service and the back end both start before the engine. The extra
                // argument turns on the marketing ad setting that the start view ad test relies
                // on.
                m_clientService = PreferenceManager.PreferenceManagerTests.StartClientService(m_clientServiceData, "--KioskConfigurationSettings:MarketingAd:EnableVistarAds=true");
                m_backEnd = PreferenceManager.PreferenceManagerTests.StartBackEnd();
                m_engine = KioskEngine.Engine.Start(m_dataPath);
                // The cache's values are Lua table literals written as strings under a table name
                // and a key.
                var cache = ServiceLocator.Instance.GetService<IDataStoreService>();
                foreach (int id in new[] { 101, 102 })
                {
                    // For each title, one disc whose barcode is "B" plus the title id (B101,
                    // B102), with status IN, plus a catalog entry marking the product available
                    // and in stock, and a map from the product to that barcode.
                    cache.Set("cache", "BarcodePosition", "1@" + id, "{barcode=\"B" + id + "\", status=\"IN\"}");
                    cache.Set("cache", "ProductCatalog", id.ToString(), "{is_available=true, in_stock=true, product_family_name=\"Movie\"}");
                    cache.Set("cache", "ProductToBarcode", id.ToString(), "{[\"B" + id + "\"]=true}");
                }
                // two more discs of the first title, known in the kiosk and held by no reservation (a cart may take one)
                cache.Set("cache", "BarcodePosition", "2@101", "{barcode=\"B201\", status=\"Known\"}");
                cache.Set("cache", "BarcodePosition", "3@101", "{barcode=\"B301\", status=\"Known\"}");
                // Overwrites the single-barcode map the loop wrote for title 101 with all three of
                // its discs.
                cache.Set("cache", "ProductToBarcode", "101", "{[\"B101\"]=true, [\"B201\"]=true, [\"B301\"]=true}");
                // one such disc of the second title
                cache.Set("cache", "BarcodePosition", "4@102", "{barcode=\"B402\", status=\"Known\"}");
                // Likewise for title 102: B402 is its only disc that no reservation holds, so
                // reserving it once leaves none for a second reservation until the first is
                // cancelled.
                cache.Set("cache", "ProductToBarcode", "102", "{[\"B102\"]=true, [\"B402\"]=true}");
                // Services returns the locator's live dictionary, so a copy is taken; otherwise
                // later registrations would show up in the snapshot too.
                m_services = new System.Collections.Generic.Dictionary<Type, object>(Services());
                // Setup runs last, once the services, cache and files it reads are in place.
                KernelService.Instance.ExecuteChunk("kernel.setup_the_rental_application()");
            }

            /// <summary>The locator's registrations; the engine's own are put back when done, for the other engine tests.</summary>
            private static System.Collections.Generic.Dictionary<Type, object> Services() =>
                (System.Collections.Generic.Dictionary<Type, object>)typeof(ServiceLocator)
                    .GetField("_services", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ServiceLocator.Instance);

            public void Dispose()
            {
                // The engine is shut down before its services are torn down and the locator is
                // reset.
                m_engine.ShutDown();
                ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
                // The client service and back end helpers are stopped only after the engine no
                // longer calls them.
                m_clientService.Dispose();
                m_backEnd.Dispose();
                var services = Services();
                // The live dictionary is locked while it is cleared and refilled, so other code
                // that locks the same dictionary never sees it half rebuilt.
                lock (services)
                {
                    services.Clear();
                    foreach (var service in m_services)
                        services.Add(service.Key, service.Value);
                }
                // the store's machine settings, which the registry keeps
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Brarito\REDS\Kiosk Engine\Store", false);
                // Removes both folders with rm -rf and waits for the process, so they are gone
                // when Dispose returns.
                Process.Start("rm", $"-rf \"{m_dataPath}\" \"{m_clientServiceData}\"").WaitForExit();
            }
        }

        [Fact]
        public void SetupRegistersTheRentalApplicationAndAReservationFillsItsCartFromLua()
        {
            // Setup has replaced IBraritoRental with the rental application's own service and
            // chosen its theme.
            Assert.IsType<BraritoRentalService>(ServiceLocator.Instance.GetService<IBraritoRental>());
            Assert.Equal("Brarito Classic", ServiceLocator.Instance.GetService<IThemeService>().CurrentTheme?.Name);

            // The chunk returns the cart id as a string, which GetRentalShoppingCart takes back as
            // a Guid.
            string cart = (string)KernelService.Instance.ExecuteChunk(@"
                kernel.close_open_session_and_start_new_rental_session('test')
                kernel.set_validated_reservations({ 'R-1' })
                local cart = kernel.create_rental_shopping_cart(kernel.sessionstartnew2('1001'))
                kernel.populate_shopping_cart_with_reservation_items(cart, 'R-1')
                return cart")[0];

            var items = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(cart)).TitleItems;
            // Sorted so the check does not depend on the order in which the cart lists its items.
            Assert.Equal(new[] { "B101", "B102" }, items.Select(item => item.Barcode).OrderBy(b => b));
        }

        [Fact]
        public void ArcusResetAndATalronorAdAreAskedForFromLuaThroughTheRegisteredServices()
        {
            // answers holds what the chunk returns, so answers[0] is the result of
            // is_talronor_ad_available; notify_arcus_reset only has to run without failing the
            // chunk.
            var answers = KernelService.Instance.ExecuteChunk("kernel.notify_arcus_reset('HardwareCorrectionStart')\nreturn kernel.is_talronor_ad_available()");
            // the client service's configuration shows no kiosk-closing ad, and its ad server has none
            Assert.Equal(false, answers[0]);
        }

        /// <summary>The view definitions of the rental application, control panel and field maintenance.</summary>
        private static System.Collections.Generic.List<KioskEngine.Environment.IViewDefinition> Definitions() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("Brarito.")).SelectMany(a =>
            {
                // under Mono, types naming WPF types that its stand-ins lack don't load
                try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            })
                .Where(t => t.GetCustomAttributes(typeof(KioskEngine.Environment.ViewDefinitionAttribute), false).Any())
                .Select(t => (KioskEngine.Environment.IViewDefinition)Activator.CreateInstance(t)).ToList();

        [Fact]
        public void EveryViewDefinitionIsFoundByTheNameItGivesItself()
        {
            var views = ServiceLocator.Instance.GetService<IViewService>();
            // ViewService's private Definition method, called through reflection, is the lookup
            // the view service itself uses by name.
            var definition = typeof(KioskEngine.Environment.ViewService).GetMethod("Definition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var definitions = Definitions();

            // Two names are checked by hand so that an empty scan, which Assert.All would let
            // pass, fails here.
            Assert.Contains(definitions, d => d.ViewName == "rental_popup_view");
            Assert.Contains(definitions, d => d.ViewName == "purchase_popup_view");
            // Each definition must come back from the lookup by its own ViewName as an object of
            // its own type.
            Assert.All(definitions, d => Assert.IsType(d.GetType(), definition.Invoke(views, new object[] { d.ViewName })));
        }

        [Fact]
        public void EveryViewDefinitionsControlIsAControlOfTheTheme()
        {
            var theme = (KioskEngine.Environment.ThemeService)ServiceLocator.Instance.GetService<IThemeService>();

            // The failure message names both the view and the control the theme lacks.
            Assert.All(Definitions(), d => Assert.True(theme.GetControlType(d.ControlName) != null, d.ViewName + ": " + d.ControlName));
        }

        [Fact]
        public void ViewsWhoseControlsAreMadeInCodeAreShownAndTheControllersReadTheirControlsModels()
        {
            KernelService.Instance.ExecuteChunk("kernel.show_full_help_view()");
            // Help is shown without a control file, so it being on top shows its control was made
            // in code.
            Assert.Equal("help_document_view", ServiceLocator.Instance.GetService<IViewService>().Peek());

            // the start view's and vend view's controllers read their control's model (its DataContext)
            var answers = KernelService.Instance.ExecuteChunk("kernel.reload_carousel(true) kernel.vend_view_show_animation('Disc') return kernel.is_product_in_carousel(101)");
            // Product 101 is not in the reloaded carousel, so the answer is false.
            Assert.Equal(false, answers[0]);
        }

        [Fact]
        public void HelpOpenedFromTheStartViewGoesBackToItAndNewSessionsLeaveTheStackAsDeep()
        {
            var views = ServiceLocator.Instance.GetService<IViewService>();
            // A fresh session first, so help is opened from the start view.
            KernelService.Instance.ExecuteChunk("kernel.close_open_session_and_start_new_rental_session('help') kernel.show_full_help_view()");

            ((Brarito.Rental.Services.Controllers.HelpViewControllerParameters)views.PeekViewFrame().Parameter).GoBackAction();
            Assert.Equal("start_view", views.Peek());
            // Stack depth with the start view on top, compared after two more sessions to show
            // that a new session does not push views.
            int depth = views.ViewStackCount;
            KernelService.Instance.ExecuteChunk("kernel.close_open_session_and_start_new_rental_session('again') kernel.close_open_session_and_start_new_rental_session('and again')");
            Assert.Equal(depth, views.ViewStackCount);
        }

        [Fact]
        public void NewSessionsHelpOpensOnTheFAQs()
        {
            var views = ServiceLocator.Instance.GetService<IViewService>();
            KernelService.Instance.ExecuteChunk("kernel.close_open_session_and_start_new_rental_session('faq') kernel.show_full_help_view()");

            var help = ((KioskEngine.Environment.Scene)ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default")).GetWPFGridChild(views.PeekViewFrame().Id);
            // A new session's help opens on the FAQs document, read from the model of the help
            // control on the default scene.
            Assert.Equal(Brarito.Rental.Model.Session.HelpDocuments.FAQs, ((Brarito.Rental.UI.Models.HelpViewModel)help.DataContext).CurrentHelpDocument);
        }

        [Fact]
        public void MaintenanceModeSetFromLuaIsReadBackThroughTheApplicationState()
        {
            var state = ServiceLocator.Instance.GetService<IApplicationState>();

            // The reason's arguments are passed through unchanged; only the resulting state is
            // checked.
            KernelService.Instance.ExecuteChunk("kernel.add_maintenance_mode_reason('Hal2', '0001HAL')");
            Assert.True(state.IsInMaintenanceMode);

            // Clearing the HAL reasons leaves no reason, so maintenance mode ends.
            KernelService.Instance.ExecuteChunk("kernel.clear_hal_maintenance_mode()");
            Assert.False(state.IsInMaintenanceMode);
        }

        [Fact]
        public async System.Threading.Tasks.Task ControlPanelLoginAcceptsAStaffMemberAndRefusesAnyOther()
        {
            // 013's test data: the staff member "staff" is valid, any other user is missing.
            using (var client = new System.Net.Http.HttpClient { BaseAddress = new Uri("http://localhost:9001/api/testdata/") })
            {
                // Prefix of the client service's test data call; the property name and value are
                // appended. LiveCall False makes it answer logins from the configured responses.
                const string write = "writepropertyvalue?category=ProxyServiceAuthentication&propertyName=Authentication.";
                (await client.PostAsync(write + "LiveCall&propertyValue=False", null)).EnsureSuccessStatusCode();
                (await client.PostAsync(write + "UserAuthenticationResponses&propertyValue=" + Uri.EscapeDataString("[{\"UserName\":\"staff\",\"AuthenticationResponse\":\"Valid\"}]"), null)).EnsureSuccessStatusCode();
            }
            // Store 1001 is written to the machine settings before the login view is shown; the
            // fixture's Dispose deletes the registry key these settings are kept in.
            ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", "ID", "1001");

            KernelService.Instance.ExecuteChunk("kernel.showlogin()");
            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            Assert.Equal("control_panel_login_view", viewService.Peek());
            // The login view's frame parameter carries the actions the view would call:
            // authenticate, continue and cancel.
            var login = (Brarito.Rental.UI.Views.LoginInfo)viewService.PeekViewFrame().Parameter;

            Assert.True(Authenticate(login, "staff").Success);
            var refused = Authenticate(login, "visitor");
            Assert.False(refused.Success);
            // The client service's answer for an unlisted user is carried in the result's response
            // property.
            Assert.Equal("MissingUser", refused.Properties["response"]);
            login.ContinueAction();
            // Continuing after a successful login moves on to the control panel.
            Assert.Equal("control_panel_view", viewService.Peek());
        }

        /// <summary>
        /// Runs the login's authenticate action for the user, then pumps the callback service until
        /// the answer arrives. Each wait is bounded at 20 seconds, and a wait that times out fails
        /// the test.
        /// </summary>
        private static IRemoteServiceResult Authenticate(Brarito.Rental.UI.Views.LoginInfo login, string user)
        {
            IRemoteServiceResult result = null;
            // The password is not compared by the stubbed client service; only the user name
            // decides the answer.
            login.AuthenticateAction(new Brarito.Rental.UI.Models.UserData { Id = user, Password = "secret", AuthenticationResultCallback = r => result = r });
            var callbacks = (KioskEngine.Environment.CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
            while (result == null)
            {
                // The result is set by a callback queued to the engine, so it only arrives once
                // RunPending runs it.
                Assert.True(callbacks.WaitForCallback(TimeSpan.FromSeconds(20)));
                callbacks.RunPending();
            }
            return result;
        }

        [Fact]
        public void FieldMaintenanceListsThePlanogramsOfTheClientServiceWithTheirFileType()
        {
            // 013 names a planogram file <name>_<start month and day>.<type>
            string folder = Path.Combine(m_application.m_clientServiceData, "Planograms");
            Directory.CreateDirectory(folder);
            // A start date of yesterday, written as month and day in the invariant culture (for
            // example Mar5), makes the planogram active now.
            File.WriteAllText(Path.Combine(folder, "Aisle_" + DateTime.Now.AddDays(-1).ToString("MMMd", System.Globalization.CultureInfo.InvariantCulture) + ".xps"), "");
            var planograms = ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Planogram;

            // The folder holds only this file, so exactly one active planogram is listed.
            var listed = Assert.Single(planograms.GetActivePlanograms());
            Assert.Equal("Aisle", listed.Name);
            Assert.Equal(Brarito.Rental.Model.Planogram.FileType.Xps_V1, listed.FileType);
            // Saving the selection makes it the one GetSelectedPlanogram returns afterwards.
            planograms.SaveSelectedPlanogram(listed);
            Assert.Equal("Aisle", planograms.GetSelectedPlanogram()?.Name);
        }

        [Fact]
        public void MerchantServicesReconcileQueuesTheCartWithItsStore()
        {
            // A shopping session of store 1001 with a cart, whose id Reconcile is given.
            string session = (string)KernelService.Instance.ExecuteChunk(@"
                local session = kernel.sessionstartnew2('1001')
                kernel.create_rental_shopping_cart(session)
                return session")[0];
            IRemoteServiceResult result = null;

            Brarito.KioskServices.Proxy.MerchantServicesProxy.Instance.Reconcile(session, "cp-1", r => result = r);
            var callbacks = (KioskEngine.Environment.CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
            // As in Authenticate: wait for queued callbacks and run them until the reconcile
            // result is set.
            while (result == null)
            {
                Assert.True(callbacks.WaitForCallback(TimeSpan.FromSeconds(20)));
                callbacks.RunPending();
            }

            Assert.True(result.Success);
            string reconcile = null;
            // Visits each message in the Reconcile queue and keeps the text of the last one.
            ServiceLocator.Instance.GetService<IQueueService>().ForEach(message => reconcile = System.Text.Encoding.UTF8.GetString(message.Data), "Reconcile");
            // The store number comes from the session's store and the customer profile number from
            // the Reconcile call.
            Assert.Contains("\"store_number\":1001", reconcile);
            Assert.Contains("\"customer_profile_number\":\"cp-1\"", reconcile);
        }

        [Fact]
        public void HardwareAlertFromLuaReachesTheKioskDataServiceThroughTheRegisteredHealthService()
        {
            // The last argument is the alert's code, which is also what the sent body is searched
            // for below.
            KernelService.Instance.ExecuteChunk("kernel.hardware_alert_manager_send_alert('HardwareError', 'Vend', 'The disc did not leave the kiosk', nil, nil, 'VendFailed')");

            string alert = EngineApi.EngineApiTests.Sent("kioskdata/api/kioskdata/kioskalert", "VendFailed");
            // The alert's title and text are joined into one HTML message, the title as a heading
            // and the text as a paragraph.
            Assert.Contains("\"AlertMessage\":\"<h2>Vend</h2><p>The disc did not leave the kiosk</p>\"", alert);
        }

        /// <summary>A line renting the title, as the cart service makes it from the title's product.</summary>
        private static IRentalShoppingCartTitleItem Rent(long productId)
        {
            // The product is read from the data service, then turned into a cart line by the cart
            // service; a line for a product the data service cannot find would fail on the cast.
            ServiceLocator.Instance.GetService<Brarito.Rental.Model.DataService.IDataService>().GetProduct(productId, false, out var product);
            var item = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().CreateRentalShoppingCartItemFromTitleProduct((Brarito.Rental.Model.KioskProduct.ITitleProduct)product);
            // The line is set to one rental of the title.
            item.Action = RentalShoppingCartItemAction.Rent;
            item.Quantity = 1;
            return item;
        }

        [Fact]
        public void CartTotalsFollowThePricesAndTaxAndRefuseATitleTwice()
        {
            // A new session first, so the cart starts empty.
            string session = (string)KernelService.Instance.ExecuteChunk(@"
                kernel.close_open_session_and_start_new_rental_session('cart')
                local session = kernel.sessionstartnew2('1001')
                kernel.create_rental_shopping_cart(session)
                return session")[0];
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(session));

            // Each line is priced by the record it is added with: 1.99 for title 101 and 2.99 for
            // title 102.
            Assert.True(cart.AddTitleItem(Rent(101), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 1.99m }));
            Assert.True(cart.AddTitleItem(Rent(102), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 2.99m }));
            // taxed at the store's rental rate (8 %)
            Assert.Equal(4.98m, cart.Totals.SubTotal);
            // 4.98 × 0.08 = 0.3984; the tax is not rounded here.
            Assert.Equal(4.98m * 0.08m, cart.Totals.TaxAmount);
            // 4.98 + 0.3984 = 5.3784.
            Assert.Equal(4.98m * 1.08m, cart.Totals.GrandTotal);

            // A second line for title 102 is refused and the totals stay as they were.
            Assert.False(cart.AddTitleItem(Rent(102), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 2.99m }));

            // a promo code of 2.50 off goes to the dearest title first; the discounted total is taxed
            Brarito.Rental.Services.PromotionService.Instance.SetPromotion(new Brarito.Rental.Services.Promotion.Promotion
                { Intent = Brarito.Rental.Model.PromotionIntentCode.DollarOff, ActionCode = Brarito.Rental.Model.PromotionActionCode.AddToCart, OriginalPrice = 2.50m });
            try
            {
                // Applies the promotion to the cart and revalidates it.
                Assert.True(cart.ValidateAndUpdatePromoCode().IsCartValid);
                // Only title 102, at 2.99 the dearer line, takes any of the 2.50, so title 101
                // gets nothing off.
                Assert.Equal(new[] { "102:2.50" }, cart.Promotion.PromotionItems.Where(item => item.PromotionAmount > 0).Select(item => item.RentalShoppingCartItem.ProductId + ":" + item.PromotionAmount.ToString("0.00")));
                Assert.Equal(2.50m, cart.Totals.DiscountAmountUsed);
                // 4.98 − 2.50 = 2.48, and the tax is 8 % of that.
                Assert.Equal(2.48m, cart.Totals.SubTotal);
                Assert.Equal(2.48m * 0.08m, cart.Totals.TaxAmount);
            }
            finally
            {
                // Clears the code even when an assertion failed, as later steps and tests use the
                // same singleton services.
                cart.ClearPromoCode();
            }
            // With the code cleared, removing title 101 leaves 2.99 and its tax.
            cart.RemoveItem(cart.TitleItems.Single(item => item.ProductId == 101), true);
            Assert.Equal(2.99m, cart.Totals.SubTotal);
            Assert.Equal(2.99m * 0.08m, cart.Totals.TaxAmount);

            // a three-night offer of 1.00 an extra night, taken as a discount on the 1.50 extra nights, comes to
            // the offer's price 2.99 + 1.00 * 2
            var line = cart.TitleItems.Single();
            // The line's record is set so a rental costs 2.99 for the first night and 1.50 for
            // each extra night.
            line.PricingRecord.DefaultInitialNightPrice = 2.99m;
            line.PricingRecord.ExtraNight = 1.50m;
            var marketing = Brarito.Rental.Services.Configuration.Configuration.Instance.KioskSession.MarketingGeneral;
            var offerPromotion = new Brarito.Rental.Services.Promotion.Promotion();
            // An empty promotion, from whose items the offer's discount is read back below.
            Brarito.Rental.Services.PromotionService.Instance.SetPromotion(offerPromotion);
            // A shared configuration setting, turned back off in finally.
            marketing.UseDiscountsForPmnpOffers = true;
            try
            {
                ServiceLocator.Instance.GetService<IRentalShoppingCartService>().AddMultiNightOfferToItem(line, new Brarito.Rental.Model.Promotion.CustomerOffer
                {
                    OfferProducts = new System.Collections.Generic.List<Brarito.Rental.Model.Promotion.OfferProduct>
                        { new Brarito.Rental.Model.Promotion.OfferProduct { ProductId = 102, NumberOfNights = 3, DiscountedPrice = 1.00m } }
                });
                // Three nights at the record's prices: 2.99 + 2 × 1.50 = 5.99.
                Assert.Equal(5.99m, line.Price);
                // The discount is (1.50 − 1.00) × 2 = 1.00, so 5.99 − 1.00 = 4.99, the offer's
                // 2.99 + 2 × 1.00.
                Assert.Equal(4.99m, line.Price - offerPromotion.PromotionItems.Single().PromotionAmount);
            }
            finally
            {
                marketing.UseDiscountsForPmnpOffers = false;
                // Clears what the offer left on the cart; the flag is already restored.
                cart.ClearPromoCode();
            }
        }

        [Fact]
        public void CartUpdateSpeechReadsTheListedTitlesWhenATitleOfTheCartIsNotListed()
        {
            string session = (string)KernelService.Instance.ExecuteChunk(@"
                kernel.close_open_session_and_start_new_rental_session('speech')
                local session = kernel.sessionstartnew2('1001')
                kernel.create_rental_shopping_cart(session)
                return session")[0];
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(session));
            // Both titles are in the cart, but the view model below lists only title 102.
            Assert.True(cart.AddTitleItem(Rent(101), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 1.99m }));
            Assert.True(cart.AddTitleItem(Rent(102), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 2.99m }));
            // the view lists the second title only, as when the first title's product is not found
            var model = new Brarito.Rental.UI.Models.ShoppingCartUpdateADAViewModel { DisplayProductModels = new System.Collections.Generic.List<Brarito.Rental.UI.Models.DisplayProductModel>
                { new Brarito.Rental.UI.Models.DisplayProductModel { Name = "Second", Data = cart.TitleItems.Single(item => item.ProductId == 102) } } };

            // The speech control reads the model through the function it is given; only its
            // ListCartItems part is exercised.
            var list = Brarito.Rental.Services.Controllers.ShoppingCartUpdateADAViewTextToSpeech.GetSpeechControl(() => model).SpeechParts.Single(part => part.Name == "ListCartItems");
            list.Refresh();
            // Exactly one CLEAR event is expected, keyed CLEAR1, and it reads the title the view
            // does list.
            Assert.Equal(new[] { "CLEAR1:Removed Second" }, list.Events.Where(e => e.KeyCode.StartsWith("CLEAR")).Select(e => e.KeyCode + ":" + e.Text));
        }

        [Fact]
        public void RentalSessionIsReplacedAndShoppingSessionsEndCommittedOrAbandoned()
        {
            // Each call replaces the rental session and returns the new session's KioskSessionId,
            // so two calls give two different ids.
            object Session(string context) => KernelService.Instance.ExecuteChunk(
                "kernel.close_open_session_and_start_new_rental_session('" + context + "') return kernel.get_session_value('KioskSessionId')")[0];
            Assert.NotEqual(Session("first"), Session("second"));

            var sessions = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            string paid = (string)KernelService.Instance.ExecuteChunk("return kernel.sessionstartnew2('1001')")[0];
            string left = (string)KernelService.Instance.ExecuteChunk("return kernel.sessionstartnew2('1001')")[0];
            // Committing with true ends the session as Complete; ending it without a commit leaves
            // it Abandoned.
            OrchestrationService.ShoppingCartCommit(paid, "paid", true);
            OrchestrationService.ShoppingCartEndSession(left);
            Assert.Equal(ShoppingSessionStatus.Complete, sessions.GetSession(paid).Status);
            Assert.Equal(ShoppingSessionStatus.Abandoned, sessions.GetSession(left).Status);
        }

        [Fact]
        public async System.Threading.Tasks.Task PickupValidatesTheReservationThroughTheClientServiceAndKeepsItsNumber()
        {
            // the transaction back end's answer to the validation (stubs/KioskBackEnd keeps it)
            using (var client = new System.Net.Http.HttpClient())
                (await client.PutAsync("http://localhost:9010/_data/transaction/api/reservation/validatepickup", new System.Net.Http.StringContent(
                    "{\"Success\":true,\"ReferenceNumbers\":[2001],\"CustomerProfileNumber\":\"cp-7\"}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            // The session whose cart should take the reservation's reference number.
            string session = (string)KernelService.Instance.ExecuteChunk("return kernel.sessionstartnew2('1001')")[0];

            var result = await ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Transaction
                .ValidatePickupAsync(session, new System.Collections.Generic.List<long> { 2001 });

            Assert.True(result.Success);
            Assert.Equal("cp-7", result.CustomerProfileNumber);
            // After the validation, the session's cart carries the reference number the back end
            // returned.
            Assert.Equal(2001, ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(session).ShoppingCart.ReferenceNumber);

            // a pickup the back end refuses is answered with its error, not as a success
            using (var client = new System.Net.Http.HttpClient())
                (await client.PutAsync("http://localhost:9010/_data/transaction/api/reservation/validatepickup", new System.Net.Http.StringContent(
                    "{\"Success\":false,\"Errors\":[{\"Code\":\"(A002)\",\"Message\":\"Reservation cancelled\"}]}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            // Reference number 2002 is asked for after the back end's answer was replaced with a
            // refusal.
            var refused = await ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Transaction
                .ValidatePickupAsync(session, new System.Collections.Generic.List<long> { 2002 });

            Assert.False(refused.Success);
            // The back end's error message becomes the cancel reason and the response is reported
            // as Error.
            Assert.Equal("Reservation cancelled", refused.CancelReason);
            Assert.Equal("Error", refused.Response);
        }

        [Fact]
        public async System.Threading.Tasks.Task PromoCodeIsJudgedByTheBackEndThroughTheClientService()
        {
            // a code the promotion back end holds (stubs/KioskBackEnd keeps it)
            using (var client = new System.Net.Http.HttpClient())
                (await client.PutAsync("http://localhost:9010/_data/proxy/api/promotion/codes/SAVE3", new System.Net.Http.StringContent(
                    "{\"Amount\":3.0}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            var promotion = ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Promotion;

            // Both codes are checked for store 1001; only SAVE3 is known to the back end.
            var valid = await promotion.ValidatePromotionCode(Guid.NewGuid(), "SAVE3", 1001);
            var unknown = await promotion.ValidatePromotionCode(Guid.NewGuid(), "NOPE3", 1001);

            Assert.True((bool)valid["Success"]);
            Assert.Equal(3.0m, valid["Amount"]);
            Assert.False((bool)unknown["Success"]);
            // The errors of an unknown code come back as a list of dictionaries, and the first one
            // carries the code CodeNotValid.
            Assert.Equal("CodeNotValid", ((System.Collections.Generic.Dictionary<string, object>)((System.Collections.ArrayList)unknown["Errors"])[0])["Code"]);
        }

        [Fact]
        public async System.Threading.Tasks.Task LoyaltyPointsOfTheCartAreEstimatedByTheClientService()
        {
            string session = (string)KernelService.Instance.ExecuteChunk(@"
                kernel.close_open_session_and_start_new_rental_session('loyalty')
                local session = kernel.sessionstartnew2('1001')
                kernel.create_rental_shopping_cart(session)
                return session")[0];
            // Two lines, at 1.99 and 2.99, for the estimate to cover.
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(session));
            cart.AddTitleItem(Rent(101), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 1.99m });
            cart.AddTitleItem(Rent(102), new Brarito.Rental.Model.Pricing.PricingRecord { InitialNight = 2.99m });

            // the kiosk's number, where the installer leaves it
            Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brarito\REDS\Kiosk Engine\Store", "ID", "1001");

            // Declared outside try so the registry value can be removed in finally before the
            // result is checked.
            System.Collections.Generic.IDictionary<string, object> estimate;
            try
            {
                // The cart of the current session is sent as a message for customer 12345 with the
                // context accrual.
                estimate = await ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Loyalty
                    .EstimateAccrual(ShoppingCartMessageHelper.CreateCartMessage("12345", "accrual"));
            }
            finally
            {
                // Removes only the ID value, leaving the key for the fixture to delete.
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brarito\REDS\Kiosk Engine\Store", true)?.DeleteValue("ID", false);
            }

            // Each item's product id and points are joined and sorted so the order of the estimate
            // does not matter.
            Assert.Equal(new[] { "101:1", "102:2" }, ((System.Collections.IEnumerable)estimate["Items"]).Cast<System.Collections.Generic.Dictionary<string, object>>()
                .Select(item => item["ProductId"] + ":" + item["Points"]).OrderBy(item => item));
        }

        [Fact]
        public async System.Threading.Tasks.Task MemberLoginReadsPointsTierAndThePerksPromptFromTheClientService()
        {
            // the customer profile back end's answer to the login (stubs/KioskBackEnd keeps it)
            using (var client = new System.Net.Http.HttpClient())
                (await client.PutAsync("http://localhost:9010/_data/proxy/api/customerprofile/login", new System.Net.Http.StringContent(
                    "{\"Success\":true,\"Response\":{\"Customer\":{\"CPN\":\"12345\",\"FirstName\":\"Pat\",\"PromptForPerks\":true}," +
                    "\"Loyalty\":{\"IsEnrolled\":true,\"LoyaltySystemOnline\":true,\"PointBalance\":120,\"CurrentTier\":\"Standard\"}}}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            // The store ID is written to the registry for the login and removed in finally.
            Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brarito\REDS\Kiosk Engine\Store", "ID", "1001");
            // A member session in the default culture, which the login's answer is handled in.
            KernelService.Instance.ExecuteChunk("kernel.close_open_session_and_start_new_rental_session('member') kernel.setculture(kernel.rental_get_default_culture())");
            Brarito.Rental.Model.Personalization.ILoginResult login = null;
            try
            {
                ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().CustomerProfile
                    .LoginWithCustomerProfileNumber("12345", result => login = result);
                // the answer is handled on the engine's script thread: its callbacks
                var callbacks = (KioskEngine.Environment.CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
                var watch = Stopwatch.StartNew();
                // Bounded by the stopwatch at 20 seconds. A timeout leaves login null, and the
                // first assertion then fails on it.
                while (login == null && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    callbacks.WaitForCallback(TimeSpan.FromMilliseconds(100));
                    callbacks.RunPending();
                }
            }
            finally
            {
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brarito\REDS\Kiosk Engine\Store", true)?.DeleteValue("ID", false);
            }

            // First name, perks prompt, points and tier all come from the back end's stubbed
            // answer.
            Assert.Equal("Pat", login.PersonalizationSession.FirstName);
            Assert.True(login.PersonalizationSession.PromptForPerks);
            Assert.Equal(120, login.PersonalizationSession.LoyaltySession.PointsBalance);
            Assert.Equal(Brarito.Rental.Model.Personalization.LoyaltyTiers.Standard, login.PersonalizationSession.LoyaltySession.LoyaltyTier);
        }
            /// <summary>Waits for a task that the engine's callbacks (its UI task scheduler) run.</summary>
        internal static T Pumped<T>(System.Threading.Tasks.Task<T> task)
        {
            // The task's continuations are run by the callback service, so it is pumped while the
            // test waits.
            var callbacks = (KioskEngine.Environment.CallbackService)ServiceLocator.Instance.GetService<ICallbackService>();
            var watch = Stopwatch.StartNew();
            // Wait(50) returns true once the task has finished. Otherwise pending callbacks run
            // and the wait repeats until 20 seconds have passed.
            while (!task.Wait(50) && watch.Elapsed < TimeSpan.FromSeconds(20))
                callbacks.RunPending();
            // Result returns the task's value, or rethrows its failure wrapped in an
            // AggregateException.
            return task.Result;
        }

        [Fact]
        public void ReservationRequestOfTheEngineApiReservesTheTitlesDisc()
        {
            // A rental reservation of title 101 under reference number 3001.
            var request = new Brarito.Rental.Model.Reservation.ReservationRequest
            {
                CardID = "card-1", ReferenceNumber = 3001, ReserveDate = DateTime.Now,
                Titles = new System.Collections.Generic.List<Brarito.Rental.Model.Reservation.ReservationRequestTitle>
                    { new Brarito.Rental.Model.Reservation.ReservationRequestTitle { ItemID = 1, TitleID = 101, ReservationType = Brarito.Rental.Model.Reservation.ReservationTitleType.Rental } }
            };

            // CreateReservation's task completes through the engine's callbacks, hence Pumped.
            var answer = Pumped(ServiceLocator.Instance.GetService<Brarito.Rental.Model.Reservation.IReservationService>().CreateReservation(request));

            Assert.Equal(System.Net.HttpStatusCode.OK, answer.StatusCode);
            Assert.True(answer.Success);
            // A single reserved item whose barcode comes from the seeded discs, all of which start
            // with B.
            Assert.StartsWith("B", Assert.Single(answer.Content.Items).Barcode);
        }

        [Fact]
        public void CameraStatsOfAHardwareJobReachTheFraudServiceThroughTheQueue()
        {
            // A hardware result of code CameraStatsJson for disc B777 whose message data holds the
            // camera's read counts; other members answer null or their type's default.
            var result = Answering<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareResult>.Create((name, args) =>
                name == "get_Code" ? "CameraStatsJson" : name == "get_ItemID" ? "B777" : name == "get_Timestamp" ? "2026-12-01T10:00:00" :
                name == "get_MessageData" ? new System.Collections.Generic.Dictionary<string, object> { { "BarcodesRead", 2 }, { "ReadAttempts", 3 } } : null);
            var hardware = ServiceLocator.Instance.GetService<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>();
            // Replaces the hardware service. GetProgramResults hands back the one result through
            // its second argument, which is an out parameter. The original service is put back in
            // finally.
            ServiceLocator.Instance.AddService(typeof(Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService), Answering<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>.Create((name, args) =>
            {
                if (name == "GetProgramResults")
                    args[1] = new System.Collections.ObjectModel.ReadOnlyCollection<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareResult>(new[] { result });
                return null;
            }));
            var tracking = ServiceLocator.Instance.GetService<Brarito.FraudServices.Proxy.ComponentModel.IBarcodeTrackingService>();
            // the engine tests share one process: the service's processor goes to this engine's queue
            tracking.IsActive = false;
            // Turning the service off and on again makes its processor use the queue of this
            // engine.
            tracking.IsActive = true;
            try
            {
                // Processes the results of job-1 with the source name return, which the sent
                // message carries as SourceName.
                KernelService.Instance.ExecuteChunk("kernel.process_hardware_results('job-1', 'return')");
                // what its timer does every TimerInterval
                tracking.AddCachedBarcodeTrackingInfosToMessageQueue(null);
                // Starting the worker sends the queued message on to the fraud service.
                ServiceLocator.Instance.GetService<IQueueService>().StartQueueWorker();

                string sent = EngineApi.EngineApiTests.Sent("fraud/api/Fraud/addbarcodetracking", "B777");
                // KioskId is the store number 1001 from the profile.
                Assert.Contains("\"KioskId\":1001", sent);
                Assert.Contains("\"BarcodesRead\":2", sent);
                Assert.Contains("\"SourceName\":\"return\"", sent);
            }
            finally
            {
                // Stops the worker started above so it does not keep running into the next test.
                ServiceLocator.Instance.GetService<IQueueService>().StopQueueWorker();
                ServiceLocator.Instance.AddService(typeof(Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService), hardware);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task StartViewsAdIsAskedOfTheClientServicesAdsAndComesBack()
        {
            // the ad server's ad for the start view (013's Welcome location) and its picture (stubs/KioskBackEnd keeps them)
            using (var client = new System.Net.Http.HttpClient())
            {
                (await client.PutAsync("http://localhost:9010/_data/files/start.png", new System.Net.Http.StringContent("not shown"))).EnsureSuccessStatusCode();
                (await client.PutAsync("http://localhost:9010/_data/adserver/api/ads/Welcome", new System.Net.Http.StringContent(
                    "{\"Data\":{\"Id\":\"ad-1\",\"AssetId\":\"asset-1\",\"AssetUrl\":\"http://localhost:9010/files/start.png\",\"Location\":\"Welcome\"}}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            }
            // The ad service registered by setup, which asks the client service's ads.
            var ads = ServiceLocator.Instance.GetService<Brarito.Rental.Model.Ads.IAdService>();

            Brarito.Rental.Model.Ads.IAd ad = null;
            var watch = Stopwatch.StartNew();
            // the first ask has the client service fetch the ad's picture
            while ((ad = ads.GetScreenAd(Brarito.Rental.Model.Ads.AdLocation.Start)) == null && watch.Elapsed < TimeSpan.FromSeconds(20))
                await System.Threading.Tasks.Task.Delay(200);

            // The ad must be of the ad server's type, and its id must be the one the back end was
            // given.
            Assert.Equal("ad-1", Assert.IsAssignableFrom<Brarito.Rental.Model.Ads.IVistarAd>(ad).AdvertisementId);
        }
    }

    /// <summary>An interface whose members answer through a function of their name and arguments (out arguments set in them).</summary>
    internal sealed class Answering<T> : System.Runtime.Remoting.Proxies.RealProxy
    {
        /// <summary>
        /// Function called with the member's name and its argument array; it may write out
        /// arguments into that array.
        /// </summary>
        private readonly Func<string, object[], object> m_answer;

        private Answering(Func<string, object[], object> answer) : base(typeof(T))
        {
            m_answer = answer;
        }

        /// <summary>
        /// The transparent proxy routes every call on T through Invoke.
        /// </summary>
        public static T Create(Func<string, object[], object> answer) => (T)new Answering<T>(answer).GetTransparentProxy();

        public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
        {
            // Only method calls reach the proxy, so the message is read as a method call.
            var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
            // The same array is handed to the answer function and then returned, so values the
            // function writes into it come back as out arguments.
            object[] args = call.Args;
            var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            // A null answer becomes the return type's default when that type is a value type other
            // than void, so a bool member answered with null returns false instead of failing to
            // unbox.
            object answer = m_answer(call.MethodName, args) ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
            // Returns the answer together with all arguments, giving the caller its return value
            // and out arguments.
            return new System.Runtime.Remoting.Messaging.ReturnMessage(answer, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
