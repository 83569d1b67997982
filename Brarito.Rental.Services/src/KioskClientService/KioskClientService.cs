namespace Brarito.Rental.Services.KioskClientService
{
    /// <summary>
    /// Single facade over every area client of the kiosk back-end web service; callers reach each
    /// area through the property of the same name.
    /// </summary>
    public class KioskClientService : Model.KioskClientService.IKioskClientService
    {
        /// <summary>
        /// Shared process-wide instance, supplied by the core singleton helper; the constructor is
        /// private so this is the only way to get one.
        /// </summary>
        public static KioskClientService Instance
        {
            get
            {
                return Core.Singleton<KioskClientService>.Instance;
            }
        }

        /// <summary>
        /// Builds every area client once, so each property holds one instance for the life of the
        /// singleton.
        /// </summary>
        private KioskClientService()
        {
            // Each area client is created here and never replaced, because every property setter
            // is private.
            Ads = new Ads.KioskClientServiceAds();
            Application = new Application.KioskClientServiceApplication();
            Authentication = new Authentication.KioskClientServicesAuthentication();
            Campaign = new Campaign.KioskClientServiceCampaign();
            CustomerProfile = new CustomerProfile.KioskClientServiceCustomerProfile();
            Data = new Data.KioskClientServiceData();
            Dual = new Dual.KioskClientServiceDual();
            Installer = new Installer.KioskClientServiceInstaller();
            Inventory = new Inventory.KioskClientServiceInventory();
            Kiosk = new Kiosk.KioskClientServiceKiosk();
            Loyalty = new Loyalty.KioskClientServiceLoyalty();
            Marketing = new Marketing.KioskClientServiceMarketing();
            Personalization = new Personalization.KioskClientServicePersonalization();
            Product = new Product.KioskClientServiceProduct();
            ProductGroups = new Products.KioskClientServiceProductGroups();
            Promotion = new Promotion.KioskClientServicePromotion();
            QRCodeUtilities = new Utilities.KioskClientServiceQRCodeUtilities();
            Session = new Session.KioskClientServiceSession();
            Subscriptions = new Subscriptions.KioskClientServiceSubscriptions();
            TestData = new TestData.KioskClientServiceTestData();
            Transaction = new Transactions.KioskClientServiceTransaction();
            Planogram = new Planogram.KioskClientServicePlanogram();
            // Configuration is created last, but no area client here receives another, so the
            // order of these assignments carries no dependency.
            Configuration = new Configuration.KioskClientServiceConfiguration();
        }

        /// <summary>
        /// Gets the ads.
        /// </summary>
        /// <value>
        /// The ads.
        /// </value>
        public Model.KioskClientService.Ads.IKioskClientServiceAds Ads
        {
            // Set only in the constructor; never null after construction.
            get;
            private set;
        }

        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>
        /// The application.
        /// </value>
        public Model.KioskClientService.Application.IKioskClientServiceApplication Application
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the authentication.
        /// </summary>
        /// <value>
        /// The authentication.
        /// </value>
        public Model.KioskClientService.Authentication.IKioskClientServiceAuthentication Authentication
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the campaign.
        /// </summary>
        /// <value>
        /// The campaign.
        /// </value>
        public Model.KioskClientService.Campaign.IKioskClientServiceCampaign Campaign
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the customer profile.
        /// </summary>
        /// <value>
        /// The customer profile.
        /// </value>
        public Model.KioskClientService.CustomerProfile.IKioskClientServiceCustomerProfile CustomerProfile
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public Model.KioskClientService.Data.IKioskClientServiceData Data
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the dual.
        /// </summary>
        /// <value>
        /// The dual.
        /// </value>
        public Model.KioskClientService.Dual.IKioskClientServiceDual Dual
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the installer.
        /// </summary>
        /// <value>
        /// The installer.
        /// </value>
        public Model.KioskClientService.Installer.IKioskClientServiceInstaller Installer
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the inventory.
        /// </summary>
        /// <value>
        /// The inventory.
        /// </value>
        public Model.KioskClientService.Inventory.IKioskClientServiceInventory Inventory
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the kiosk.
        /// </summary>
        /// <value>
        /// The kiosk.
        /// </value>
        public Model.KioskClientService.Kiosk.IKioskClientServiceKiosk Kiosk
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the loyalty.
        /// </summary>
        /// <value>
        /// The loyalty.
        /// </value>
        public Model.KioskClientService.Loyalty.IKioskClientServiceLoyalty Loyalty
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the marketing.
        /// </summary>
        /// <value>
        /// The marketing.
        /// </value>
        public Model.KioskClientService.Marketing.IKioskClientServiceMarketing Marketing
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the personalization.
        /// </summary>
        /// <value>
        /// The personalization.
        /// </value>
        public Model.KioskClientService.Personalization.IKioskClientServicePersonalization Personalization
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the planogram.
        /// </summary>
        /// <value>
        /// The planogram service.
        /// </value>
        public Model.KioskClientService.Planogram.IKioskClientServicePlanogram Planogram
        {
            // Set only in the constructor, like the other area properties.
            get;
            private set;
        }

        /// <summary>
        /// Gets the product.
        /// </summary>
        /// <value>
        /// The product.
        /// </value>
        public Model.KioskClientService.Product.IKioskClientServiceProduct Product
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the product groups.
        /// </summary>
        /// <value>
        /// The product groups.
        /// </value>
        public Model.KioskClientService.Products.IKioskClientServiceProductGroups ProductGroups
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the promotion.
        /// </summary>
        /// <value>
        /// The promotion.
        /// </value>
        public Model.KioskClientService.Promotion.IKioskClientServicePromotion Promotion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the QR code utilities.
        /// </summary>
        /// <value>
        /// The QR code utilities.
        /// </value>
        public Model.KioskClientService.Utilities.IKioskClientServiceQRCodeUtilities QRCodeUtilities
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>
        /// The session.
        /// </value>
        public Model.KioskClientService.Session.IKioskClientServiceSession Session
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        /// <value>
        /// The subscriptions.
        /// </value>
        public Model.KioskClientService.Subscriptions.IKioskClientServiceSubscriptions Subscriptions
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the test data.
        /// </summary>
        /// <value>
        /// The test data.
        /// </value>
        public Model.KioskClientService.TestData.IKioskClientServiceTestData TestData
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the transaction.
        /// </summary>
        /// <value>
        /// The transaction.
        /// </value>
        public Model.KioskClientService.Transactions.IKioskClientServiceTransaction Transaction
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the configuration service.
        /// </summary>
        /// <value>
        /// The configuration service.
        /// </value>
        public Model.KioskClientService.Configuration.IKioskClientServiceConfiguration Configuration
        {
            // Set only in the constructor, like the other area properties.
            get;
            private set;
        }
    }
}
