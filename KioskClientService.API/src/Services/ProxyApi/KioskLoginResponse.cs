/*
 * Shapes the bodies of kiosk login answers. The full kiosk login carries loyalty, subscriptions,
 * recommendations and promo codes. A client variant differs only in its recommendations type. A
 * minimal login holds just the customer and recommendations.
 */
using System.Collections.Generic;
using KioskClientService.API.Services.CustomerProfile;

namespace KioskClientService.API.Services.ProxyApi
{
    /// <summary>
    /// Body of a customer-profile kiosk login: the customer, loyalty, subscriptions, recommendations
    /// and stored promo codes.
    /// </summary>
    public class KioskLoginResponse
    {
        public KioskCustomer Customer { get; set; }
        public KioskLoyalty Loyalty { get; set; }
        public KioskSubscriptions Subscriptions { get; set; }
        public KioskRecommendedTitles Recommendations { get; set; }
        public List<KioskStoredPromoCode> PromoCodes { get; set; }

        /// <summary>
        /// Masks only the customer's fields through KioskCustomer.ScrubData, and skips a null
        /// customer; loyalty, subscriptions, recommendations and promo codes stay unchanged.
        /// </summary>
        public void ScrubData()
        {
            Customer?.ScrubData();
        }
    }

    public class KioskClientLoginResponse
    {
        public KioskCustomer Customer { get; set; }
        public KioskLoyalty Loyalty { get; set; }
        public KioskSubscriptions Subscriptions { get; set; }
        public KioskClientRecommendedTitles Recommendations { get; set; }
        public List<KioskStoredPromoCode> PromoCodes { get; set; }
    }

    public class LoginResponse
    {
        public KioskCustomer Customer { get; set; }
        public RecommendedTitles Recommendations { get; set; }
    }
}
