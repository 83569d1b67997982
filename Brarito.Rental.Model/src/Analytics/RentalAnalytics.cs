using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.Rental.Model.Pricing;

namespace Brarito.Rental.Model.Analytics
{
    /// <summary>
    /// A customer's login attempt: how (e-mail, phone, wallet pass), with which wallet, and its outcome.
    /// </summary>
    public class LoginEvent : AnalyticsEvent
    {
        public LoginEvent() : base("Login", "Login")
        {
        }

        public bool Success { get; set; }
        public string LoginType { get; set; }
        public string WalletType { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// A card read on a view: how the card was presented, whether the read was good, and what the view did.
    /// </summary>
    public class CardReadEvent : AnalyticsEvent
    {
        public CardReadEvent(ITrackData trackData) : base("CardRead", "CardRead")
        {
            CardSourceType = trackData?.CardSourceType.ToString();
            WalletType = trackData?.WalletType.ToString();
        }

        public string CardSourceType { get; }
        public string WalletType { get; }
        public bool CardReadValid { get; set; }
        public string Action { get; set; }
    }

    /// <summary>
    /// The prices the multi-night popup offered for a title.
    /// </summary>
    public class MultiNightPopupData : AnalyticsData
    {
        public MultiNightPopupData()
        {
            DataType = "MultiNightPopup";
        }

        public long ProductId { get; set; }
        public bool HasMultiNightPrice { get; set; }
        public decimal InitialNightPrice { get; set; }
        public decimal MultiNightPrice { get; set; }
        public int? MultipNightInitialDays { get; set; }
        public bool ShowBuyButton { get; set; }
        public decimal PurchasePrice { get; set; }
    }

    /// <summary>
    /// The price of a title the customer chose, as rental or purchase.
    /// </summary>
    public class RentalPricingData : AnalyticsData
    {
        public long ProductId { get; set; }
        public decimal InitialNight { get; set; }
        public int? InitialDays { get; set; }
        public decimal ExtraNight { get; set; }

        public static RentalPricingData ToPricingData(long productId, IPricingRecord pricingRecord)
        {
            return new RentalPricingData { DataType = "RentalPricing", ProductId = productId, InitialNight = pricingRecord?.InitialNight ?? 0m, InitialDays = pricingRecord?.InitialDays, ExtraNight = pricingRecord?.ExtraNight ?? 0m };
        }
    }

    public class PurchasePricingData : AnalyticsData
    {
        public long ProductId { get; set; }
        public decimal Purchase { get; set; }

        public static PurchasePricingData ToPricingData(long productId, IPricingRecord pricingRecord)
        {
            return new PurchasePricingData { DataType = "PurchasePricing", ProductId = productId, Purchase = pricingRecord?.Purchase ?? 0m };
        }
    }
}
