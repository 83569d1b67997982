/*
 * Holds the DisplayProductModel subclasses used for cart lines, special offers, upsell offers and
 * captioned or priced tiles. It also holds the view models for the upsell view, the accessible
 * cart update view and the two title detail popups. The view models connect touches in one of two
 * ways. Some use Action, Func or command properties, which hold one handler each; others use
 * events raised by Process methods that do nothing without subscribers. Only
 * DisplayUpsellProductModel announces a property change, and only for CheckboxVisibility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A cart line of the shopping cart and the cart update views.
    /// </summary>
    public class DisplayCheckoutProductModel : DisplayProductModel
    {
        public string ProductTitleText { get; set; }
        public string ProductTypeText { get; set; }
        public string ProductCartPriceText { get; set; }
        public string ProductDescriptionLine2Text { get; set; }
        public string ProductDescriptionLine3Text { get; set; }
        public Visibility ProductDescriptionLine3TextVisibility { get; set; }
        public string RemoveButtonText { get; set; }
        /// <summary>
        /// The remove button can appear at the top or the bottom of a line, each with its own
        /// visibility, and nothing here keeps them exclusive.
        /// </summary>
        public Visibility TopCancelButtonVisibility { get; set; }
        public Visibility BottomCancelButtonVisibility { get; set; }
        public string DetailsButtonText { get; set; }
        public Visibility DetailsButtonVisibility { get; set; }
        public string BraritoPlusMovieInfoButtonText { get; set; }
        public Visibility BraritoPlusMovieInfoVisibility { get; set; }
        /// <summary>
        /// The Brarito+ info button runs this command; no handler for the remove button is held
        /// here.
        /// </summary>
        public DynamicRoutedCommand BraritoPlusInfoCommand { get; set; }
        /// <summary>
        /// OfferActionVisibility is kept apart from the offer model, so the offer can be hidden
        /// without clearing the model.
        /// </summary>
        public DisplayProductCheckoutSpecialOfferActionModel OfferActionModel { get; set; }
        public Visibility OfferActionVisibility { get; set; }
    }

    /// <summary>
    /// The special offer (such as extra nights) offered on a cart line, with its button.
    /// </summary>
    public class DisplayProductCheckoutSpecialOfferActionModel
    {
        public string TextLine1 { get; set; }
        public string TextLine2 { get; set; }
        public string ButtonText { get; set; }
        public Visibility ButtonVisibility { get; set; }
        /// <summary>
        /// The button's visibility is set apart from the texts, so the offer texts can show without
        /// a button.
        /// </summary>
        public DynamicRoutedCommand ButtonCommand { get; set; }
    }

    /// <summary>
    /// A product tile with a line of text under it.
    /// </summary>
    public class DisplayProductWithTextFooterModel : DisplayProductModel
    {
        public string FooterText { get; set; }
        public Style FooterTextStyle { get; set; }
        /// <summary>
        /// Cancel button visibility used when this tile is shown in the RecommendationOnPickupCart
        /// mode.
        /// </summary>
        public Visibility RecommendationOnPickupCartCancelButtonVisibility { get; set; }
    }

    /// <summary>
    /// A product tile with its price, the regular price struck through when discounted.
    /// </summary>
    public class DisplayProductWithPriceModel : DisplayProductModel
    {
        public string TitleText { get; set; }
        public double TitleTextWidth { get; set; }
        public string PriceText { get; set; }
        /// <summary>
        /// The regular price to strike through next to PriceText; both are ready-made strings.
        /// </summary>
        public string StrikethroughPriceText { get; set; }
        public string PriceTypeText { get; set; }
    }

    /// <summary>
    /// An upgrade offered by the upsell view; the shown check box records the customer's choice.
    /// </summary>
    public class DisplayUpsellProductModel : DisplayProductModel, INotifyPropertyChanged
    {
        /// <summary>
        /// This subclass declares its own PropertyChanged. No other property here or in
        /// DisplayProductModel raises it, so only CheckboxVisibility can update a bound view after
        /// it changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts collapsed, so no offer shows as checked until CheckboxVisibility is set.
        /// </summary>
        private Visibility m_checkboxVisibility = Visibility.Collapsed;

        public string PriceText { get; set; }
        public Visibility CheckboxBorderVisibility { get; set; }

        public Visibility CheckboxVisibility
        {
            get { return m_checkboxVisibility; }
            set
            {
                m_checkboxVisibility = value;
                // Raised on every set, even when the new value equals the old one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckboxVisibility)));
            }
        }
    }

    /// <summary>
    /// The upsell view: the upgrades offered for the title type in the cart, and the upgrade, no
    /// thanks and back buttons.
    /// </summary>
    public class UpsellViewModel
    {
        public TitleType UpsellFromTitleType { get; set; }
        public List<DisplayUpsellProductModel> DisplayProductModels { get; set; }
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string Message2Text { get; set; }
        public string UpgradeButtonText { get; set; }
        public string NoThanksButtonText { get; set; }
        public string BackButtonText { get; set; }
        public Action OnUpgradeButtonClicked { get; set; }
        public Action OnNoThanksButtonClicked { get; set; }
        public Action OnBackButtonClicked { get; set; }
        /// <summary>
        /// Nothing in this class changes CheckboxVisibility on a touch; the touched offer is only
        /// passed to this handler.
        /// </summary>
        public Action<DisplayUpsellProductModel> OnCheckBoxClick { get; set; }
        /// <summary>
        /// A Func rather than a flag, so whether Upgrade can run is computed each time it is
        /// invoked.
        /// </summary>
        public Func<bool> OnCanExecuteUpgradeButton { get; set; }
    }

    /// <summary>
    /// The cart update view of the accessible mode.
    /// </summary>
    public class NewCartConfirmADAActionUpdateViewModel
    {
        public string Title { get; set; }
        public List<DisplayCheckoutProductModel> DisplayProductModels { get; set; }
        public string OkButtonText { get; set; }
        /// <summary>
        /// OK runs a command here, whereas ShoppingCartUpdateADAViewModel uses an Action for its OK
        /// button.
        /// </summary>
        public DynamicRoutedCommand OkButtonCommand { get; set; }
        /// <summary>
        /// Returns the speech control when invoked; this view model holds none itself.
        /// </summary>
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }

    /// <summary>
    /// All details of a title in a popup: starring, directors, rating, prices and return times.
    /// </summary>
    public class TitleDetailsFullDetailsPopupViewModel
    {
        /// <summary>
        /// Close is the only touch this popup raises.
        /// </summary>
        public event Action OnFullDetailsCloseButtonClicked;

        public string Header { get; set; }
        public string Description { get; set; }
        public string StarringLabel { get; set; }
        public string Starring { get; set; }
        public Visibility StarringVisibility { get; set; }
        public string DirectorsLabel { get; set; }
        public string Directors { get; set; }
        public Visibility DirectorsVisibility { get; set; }
        public string RatingLabel { get; set; }
        public string Rating { get; set; }
        public Visibility RatingVisibility { get; set; }
        public string ClosedCaptionedText { get; set; }
        public string OneNightPriceLabel { get; set; }
        public string OneNightPrices { get; set; }
        public string OneNightReturnTimeLabel { get; set; }
        public string OneNightReturnTimes { get; set; }
        public string MultiNightPriceLabel { get; set; }
        public string MultiNightPrices { get; set; }
        /// <summary>
        /// Only the multi-night rows, the service fee and the deal message have visibilities here;
        /// the one-night rows have none.
        /// </summary>
        public Visibility MultiNightPricesVisibility { get; set; }
        public string MultiNightReturnTimeLabel { get; set; }
        public string MultiNightReturnTimes { get; set; }
        public Visibility MultiNightReturnTimesVisibility { get; set; }
        public string ServiceFeeMessage { get; set; }
        public Visibility ServiceFeeMessageVisibility { get; set; }
        public string DealMessage { get; set; }
        public Visibility DealMessageVisibility { get; set; }
        public string CloseButtonText { get; set; }

        public void ProcessOnFullDetailsCloseButtonClicked()
        {
            OnFullDetailsCloseButtonClicked?.Invoke();
        }
    }

    /// <summary>
    /// The ways to watch a title: its QR code, details and similar titles.
    /// </summary>
    public class TitleDetailsWatchOptionsPopupViewModel
    {
        public event Action OnWatchOptionsCloseButtonClicked;
        public event Action OnWatchOptionsSeeFullDetailsButtonClicked;

        /// <summary>
        /// Holds the product itself as well as the texts split out into the properties below.
        /// </summary>
        public DisplayProductModel DisplayProductModel { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string Starring { get; set; }
        public string Rating { get; set; }
        public Visibility RatingVisibility { get; set; }
        public Thickness RatingBorderThickness { get; set; }
        public string RunningTime { get; set; }
        public Visibility RunningTimeVisibility { get; set; }
        public Thickness RunningTimeBorderThickness { get; set; }
        public string ReleaseYear { get; set; }
        public Visibility ReleaseYearVisibility { get; set; }
        public Thickness ReleaseYearBorderThickness { get; set; }
        public Visibility CCSupported { get; set; }
        /// <summary>
        /// The QR code arrives as a finished BitmapImage; nothing here builds it.
        /// </summary>
        public BitmapImage QRCodeImage { get; set; }
        public double BorderHeight { get; set; }
        /// <summary>
        /// A list here, whereas DisplayProductModel keeps its suggestions in four fixed slots.
        /// </summary>
        public List<DisplayProductMoreLikeThisModel> DisplayProductMoreLikeThisModels { get; set; }
        public Visibility MoreLikeThisVisibility { get; set; }

        public void ProcessOnWatchOptionsCloseButtonClicked()
        {
            OnWatchOptionsCloseButtonClicked?.Invoke();
        }

        /// <summary>
        /// See full details is raised as its own event, separate from close, so a subscriber can
        /// handle the two touches differently.
        /// </summary>
        public void ProcessOnWatchOptionsSeeFullDetailsButtonClicked()
        {
            OnWatchOptionsSeeFullDetailsButtonClicked?.Invoke();
        }
    }
}
