using System;
using System.Collections.Generic;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The price lines under a cart: reserved and added discs, discount, subtotal, service fee,
    /// tax and total, each with its label and visibility.
    /// </summary>
    public class PricingModel
    {
        public Thickness PricingLineMargin { get; set; }
        public string ReservedDiscsLabelText { get; set; }
        public string ReservedDiscsValueText { get; set; }
        public string AddedDiscsLabelText { get; set; }
        public string AddedDiscsValueText { get; set; }
        public string DiscountLabelText { get; set; }
        public string DiscountValueText { get; set; }
        public Visibility DiscountLineVisibility { get; set; }
        public string SubtotalLabelText { get; set; }
        public string SubtotalValueText { get; set; }
        public Visibility SubtotalLineVisibility { get; set; }
        public string ServiceFeeLabelText { get; set; }
        public string ServiceFeeValueText { get; set; }
        public Visibility ServiceFeeLineVisibility { get; set; }
        public string TaxLabelText { get; set; }
        public string TaxValueText { get; set; }
        public Visibility TaxLineVisibility { get; set; }
        public string TotalLabelText { get; set; }
        public string TotalValueText { get; set; }
    }

    /// <summary>
    /// The titles recommended while picking up a reservation: the recommendations, the cart, its
    /// prices, and the pickup or pay button. The flags keep one pickup or pay action and one cart
    /// update at a time.
    /// </summary>
    public class RecommendationOnPickupViewModel
    {
        public string TitleText { get; set; }
        public BrowseControlModel BrowseProductControlModel { get; set; }
        public BrowseControlModel ShoppingCartControlModel { get; set; }
        public PricingModel PricingModel { get; set; } = new PricingModel();
        public string ServiceFeeMessage { get; set; }
        public string AddMoreText { get; set; }
        public string ChargedOnceText { get; set; }
        public string AgreeToTermsText { get; set; }
        public string TermsAndPrivacyButtonText { get; set; }
        public string PayButtonText { get; set; }
        public Visibility PayButtonVisibility { get; set; }
        public string PickupButtonText { get; set; }
        public Visibility PickupButtonVisibility { get; set; }
        public List<IRentalShoppingCartTitleItem> SecondaryMdvDiscs { get; set; }
        public bool HasPickupOrPayActionExecuted { get; set; }
        public bool IsViewUpdatingCart { get; set; }
        public Action OnPickupButtonClicked { get; set; }
        public Action OnPayButtonClicked { get; set; }
        public Action OnTermsAndPrivacyButtonClicked { get; set; }
    }

    /// <summary>
    /// The promo offer browse view: the offer's products in a paged grid and the mini cart.
    /// </summary>
    public class PromoOfferBrowseViewModel : ObservableModel
    {
        private string m_pageNumberText;

        public string HeaderText { get; set; }
        public BrowseControlModel BrowseProductControlModel { get; set; }
        public BrowseControlModel MiniCartControlModel { get; set; }
        public BrowseControlModel AdaMiniCartControlModel { get; set; }
        public string MiniCartText { get; set; }
        public Visibility MiniCartVisibility { get; set; }
        public Visibility AdaMiniCartVisibility { get; set; }
        public Visibility EmptyCartSpacesVisibility { get; set; }
        public string AddToADACartLabelText { get; set; }
        public Visibility AddToADACartLabelVisibility { get; set; }
        public int PageNumber { get; set; }
        public string CancelButtonText { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public string ContinueButtonText { get; set; }
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public string PageNumberText { get => m_pageNumberText; set => Set(ref m_pageNumberText, value); }
    }
}
