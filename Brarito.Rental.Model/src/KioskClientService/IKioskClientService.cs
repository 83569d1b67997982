/*
 * Gathers every area of the kiosk client service behind one object. Each read-only property
 * returns the interface for one API area, from Ads through Configuration, and callers reach a call
 * by picking the area first, for example Transaction for authorizations and returns or
 * CustomerProfile for logins. The interface has no logic of its own and sets no order among the
 * areas. Some areas hold kiosk-side state as well as remote calls: Kiosk exposes the nearby kiosks
 * it has loaded, Dual answers whether a title is in stock at the paired kiosk, and Planogram reads
 * and saves a selected planogram.
 */
using Brarito.Rental.Model.KioskClientService.Ads;
using Brarito.Rental.Model.KioskClientService.Application;
using Brarito.Rental.Model.KioskClientService.Authentication;
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Model.KioskClientService.CustomerProfile;
using Brarito.Rental.Model.KioskClientService.Data;
using Brarito.Rental.Model.KioskClientService.Dual;
using Brarito.Rental.Model.KioskClientService.Installer;
using Brarito.Rental.Model.KioskClientService.Inventory;
using Brarito.Rental.Model.KioskClientService.Kiosk;
using Brarito.Rental.Model.KioskClientService.Loyalty;
using Brarito.Rental.Model.KioskClientService.Marketing;
using Brarito.Rental.Model.KioskClientService.Personalization;
using Brarito.Rental.Model.KioskClientService.Planogram;
using Brarito.Rental.Model.KioskClientService.Product;
using Brarito.Rental.Model.KioskClientService.Products;
using Brarito.Rental.Model.KioskClientService.Promotion;
using Brarito.Rental.Model.KioskClientService.Session;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskClientService.TestData;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.KioskClientService.Utilities;

namespace Brarito.Rental.Model.KioskClientService
{
    /// <summary>
    /// Client of the local kiosk client service, one sub-service per API area.
    /// </summary>
    public interface IKioskClientService
    {
        IKioskClientServiceAds Ads { get; }

        IKioskClientServiceApplication Application { get; }

        IKioskClientServiceAuthentication Authentication { get; }

        IKioskClientServiceCampaign Campaign { get; }

        IKioskClientServiceCustomerProfile CustomerProfile { get; }

        IKioskClientServiceData Data { get; }

        IKioskClientServiceDual Dual { get; }

        IKioskClientServiceInstaller Installer { get; }

        IKioskClientServiceInventory Inventory { get; }

        IKioskClientServiceKiosk Kiosk { get; }

        IKioskClientServiceLoyalty Loyalty { get; }

        IKioskClientServiceMarketing Marketing { get; }

        IKioskClientServicePersonalization Personalization { get; }

        IKioskClientServicePlanogram Planogram { get; }

        /// <summary>
        /// Product, from the singular namespace, looks up product pages by title id. ProductGroups
        /// below comes from the Products namespace and serves product-group data.
        /// </summary>
        IKioskClientServiceProduct Product { get; }

        IKioskClientServiceProductGroups ProductGroups { get; }

        IKioskClientServicePromotion Promotion { get; }

        /// <summary>
        /// Its interface comes from the Utilities namespace.
        /// </summary>
        IKioskClientServiceQRCodeUtilities QRCodeUtilities { get; }

        IKioskClientServiceSession Session { get; }

        IKioskClientServiceSubscriptions Subscriptions { get; }

        IKioskClientServiceTestData TestData { get; }

        IKioskClientServiceTransaction Transaction { get; }

        IKioskClientServiceConfiguration Configuration { get; }
    }
}
