/*
 * Builds the rental application's services at startup and adds them to the shared ServiceLocator.
 * A few services already in the locator (engine, kernel, configuration) feed the new ones. The
 * order of steps matters: the data service is registered, initialized and refreshed before the
 * inventory, pricing and later services are built. One store manager goes to the pricing and kiosk
 * event services, and one kiosk event service goes to the health service and its health item, so
 * each of those pairs works on the same instance.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Data;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Health;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskEvents;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Services.Authentication;
using Brarito.Rental.Services.Marketing;
using Brarito.Rental.Services.StoreServices;
using Brarito.Rental.Services.ShoppingCart;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.EngineApplication;
using Brarito.Rental.Model.KioskHealth;

namespace Brarito.Rental.Services
{
  public partial class BraritoRentalService
  {
    /// <summary>
    /// Registers the rental application's services, each under the interface the rental code asks for; where
    /// a kernel extension registered an older copy (the kiosk services proxy's store and health services),
    /// this one replaces it.
    /// </summary>
    private static void RegisterServices()
    {
      // These services are read from the locator and not created here, so they must be registered
      // before RegisterServices runs.
      ServiceLocator locator = ServiceLocator.Instance;
      IEngineApplication engine = locator.GetService<IEngineApplication>();
      IKernelService kernel = locator.GetService<IKernelService>();
      IConfigurationService configurationService = locator.GetService<IConfigurationService>();

      // The instance is read only so that it exists before any service below is built; the value
      // itself is discarded.
      _ = ApplicationState.Instance;
      // The HTTP calls of the client service's pricing, promotion and loyalty clients.
      locator.AddService(typeof(App.IHttpService), new App.HttpService(LogHelper.Instance, new System.Net.Http.HttpClient()));
      locator.AddService(typeof(IConfiguration), Configuration.Configuration.Instance);
      locator.AddService(typeof(IKioskClientService), KioskClientService.KioskClientService.Instance);
      // This single store manager, fixed to Country.US, is registered here and also passed to the
      // pricing service and the kiosk event service, so all three share its state.
      var storeManager = new StoreManagerService(Country.US, configurationService);
      locator.AddService(typeof(IStoreManager), storeManager);
      locator.AddStoreServices();
      locator.AddAuthenticationServices();
      locator.AddMarketingServices();
      locator.AddService(typeof(IMarketingConfigurationManager), new MarketingConfigurationManager(configurationService));
      RentalShoppingCartService.Instance.Initialize();
      locator.AddService(typeof(IRentalSessionService), new Session.RentalSessionService());

      // The reservation data is placed under the engine's DataPath, and the engine is also given
      // to the data service itself.
      var dataService = new DataService(kernel, new DataServiceInstance(), new ProfileData(), new CacheData(), new LocalData(), new ReservationData(engine.DataPath), engine);
      locator.AddService(typeof(IDataService), dataService);
      // Initialize runs only after the data service is registered under IDataService, and the
      // refresh on the next line runs after Initialize.
      dataService.Initialize();
      // The services below read the store and catalogue as they are built: the first load is waited for.
      dataService.RefreshIfNeeded();
      // IKernelHelperService is not registered here, so an earlier registration must supply it.
      // InventoryData is initialized before the inventory service wraps it.
      var inventoryData = new InventoryData(locator.GetService<IKernelHelperService>());
      inventoryData.Initialize();
      locator.AddService(typeof(IInventoryService), new InventoryService(inventoryData));

      locator.AddService(typeof(Pricing.IKioskClientServicePricing), new Pricing.KioskClientServicePricing());
      locator.AddService(typeof(IPricingService), new Pricing.PricingService(kernel, storeManager));
      locator.AddService(typeof(IAnalyticsService), new Analytics.AnalyticsService(LogHelper.Instance, configurationService, engine));
      var kioskEvents = new KioskEvents.KioskEventService(storeManager);
      locator.AddService(typeof(IKioskEventService), kioskEvents);
      // The kiosk's health items, started with it: the hardware correction (Arcus) events of the HAL.
      var kioskHealth = new KioskHealth.KioskHealthService(kioskEvents);
      // The value returned by AddHealthItem is what gets registered as IArcusHealth, not the
      // health service itself.
      locator.AddService(typeof(IArcusHealth), kioskHealth.AddHealthItem(new KioskHealth.ArcusHealth(kioskEvents)));
      // Start is called only after the health item is added, so the item is present from the
      // moment the service starts.
      kioskHealth.Start();
      locator.AddService(typeof(Model.Ads.IAdService), new Ads.AdService(new Ads.VistarAdService()));
      // These services are a mix of shared singletons (Instance) and new objects; each singleton
      // is registered as the same instance its class hands out elsewhere.
      locator.AddService(typeof(IHealthServices), Health.HealthService.Instance);
      locator.AddService(typeof(IPromotionService), PromotionService.Instance);
      locator.AddService(typeof(IPersonalizationService), new Personalization.PersonalizationService());
      locator.AddService(typeof(ILoyaltyService), new Loyalty.LoyaltyService());
      locator.AddService(typeof(IPerksSignupService), PerksSignupService.Instance);
      locator.AddService(typeof(IReservationService), new Reservations.ReservationService());
      locator.AddService(typeof(IFraudService), FraudService.Instance);
      locator.AddService(typeof(IControlPanelService), new ControlPanelService());
      locator.AddService(typeof(IFieldMaintenanceService), new FieldMaintenanceService());
      locator.AddService(typeof(IEngineApplicationService), new EngineApplicationService());
      locator.AddService(typeof(Model.UpdateClientService.IUpdateClientService), new UpdateClientService.UpdateClientService());
      locator.AddService(typeof(IPingService), new KioskHealth.PingService());
    }
  }
}
