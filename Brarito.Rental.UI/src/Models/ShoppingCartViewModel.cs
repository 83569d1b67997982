/*
 * Holds what the shopping cart view binds to and turns each press into an event: the view calls a
 * Process method, which raises the matching event on whatever controller has subscribed. The model
 * does no work of its own. Texts, visibilities and enabled flags are all set from outside before
 * the view shows it. No property raises a change notification, so a value changed after binding is
 * not announced to the view. PricingModel starts as a new instance, so its members can be read
 * before any pricing is assigned. DisplayProductModels stays null until it is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The shopping cart view: the cart lines and their prices, the points and sign-in offers,
    /// the promo code, Brarito+ offer and pay buttons. The buttons' actions go to the subscribers.
    /// </summary>
    public class ShoppingCartViewModel
    {
        /// <summary>
        /// Parameterless events for the fixed buttons and the load. Each one is raised only by its
        /// Process method below, and does nothing when no controller has subscribed.
        /// </summary>
        public event Action OnAddMovieButtonClicked;
        public event Action OnBackButtonClicked;
        public event Action OnLoaded;
        public event Action OnPayButtonClicked;
        public event Action OnPointsBalanceInfoButtonClicked;
        public event Action OnPromoCodeButtonClicked;
        public event Action OnScanBraritoPlusQRCodeButtonClicked;
        public event Action OnSignInButtonClicked;
        public event Action OnTermsAndPrivacyButtonClicked;
        public event Action OnUpdateBagButtonClicked;
        public event Action OnUsePointsButtonClicked;
        public event Action OnViewBraritoPlusOfferButtonClicked;
        /// <summary>
        /// Raised with the cart line's product and the view's command parameter. The parameter is
        /// passed on untouched, so the subscriber can tell which line's cancel was pressed.
        /// </summary>
        public event Action<DisplayProductModel, object> OnCancelBrowseItemModel;
        public event Action<DisplayProductModel> OnViewOfferDetailsButtonClicked;

        /// <summary>
        /// The cart lines the view lists. This is null until the owner assigns it, and the model
        /// never adds or removes lines itself.
        /// </summary>
        public List<DisplayCheckoutProductModel> DisplayProductModels { get; set; }
        public PricingModel PricingModel { get; set; } = new PricingModel();
        /// <summary>
        /// The Brarito+ info button is bound through this command rather than through an event of
        /// this model, so its handling lives wherever the command was built.
        /// </summary>
        public DynamicRoutedCommand BraritoPlusInfoCommand { get; set; }
        public Thickness PromoCodeButtonMargin { get; set; }
        public TextAlignment PointsBalanceInsufficientMessageTextAlignment { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
        public string AcceptAndPayText { get; set; }
        public string AddMovieButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string BraritoPlusOfferHeaderText { get; set; }
        public string BraritoPlusOfferText { get; set; }
        public string LabelTop { get; set; }
        public string LoyaltySystemErrorText { get; set; }
        public string MDVFootnote { get; set; }
        public string PassiveSaleNote { get; set; }
        /// <summary>
        /// The pay button has two text lines. PayButtonText1Visibility hides only the first line;
        /// the second line has no visibility setting here.
        /// </summary>
        public string PayButtonText1 { get; set; }
        public string PayButtonText2 { get; set; }
        public string PointsBalanceInsufficientMessageText { get; set; }
        public string PointsBalanceSufficientMessageText { get; set; }
        public string PointsBalanceText { get; set; }
        public string PointsEstimateEndText { get; set; }
        public string PointsEstimateIntroText { get; set; }
        public string PointsEstimateText { get; set; }
        public string PriceHeaderText { get; set; }
        public string PromoCodeButtonText { get; set; }
        public string ServiceFeeText { get; set; }
        /// <summary>
        /// The sign-in button likewise has two text lines. SignInButtonVisibility governs the whole
        /// button.
        /// </summary>
        public string SignInButtonText1 { get; set; }
        public string SignInButtonText2 { get; set; }
        public string SignInIncentiveText { get; set; }
        public string TermsAndPrivacyButtonText { get; set; }
        public string UpdateBagButtonText { get; set; }
        public string UsePointsButtonText { get; set; }
        /// <summary>
        /// Every Visibility here starts at default(Visibility), which is Visible. An element the
        /// owner forgets to set therefore shows, even with an empty text. The model never works out
        /// one visibility from another or from the texts.
        /// </summary>
        public Visibility ADASpacerVisibility { get; set; }
        public Visibility AddMovieButtonVisibility { get; set; }
        public Visibility BraritoPlusOfferVisibility { get; set; }
        public Visibility BraritoPlusMovieInfoVisibility { get; set; }
        public string BraritoPlusMovieInfoButtonText { get; set; }
        public Visibility LoyaltySystemErrorTextVisibility { get; set; }
        public Visibility MDVFootnoteVisibility { get; set; }
        public Visibility OfferSeparatorLineVisibility { get; set; }
        public Visibility OfferVisibility { get; set; }
        public Visibility PayButtonText1Visibility { get; set; }
        public Visibility PointsBalanceInfoButtonVisibility { get; set; }
        public Visibility PointsBalanceInsufficientMessageTextVisibility { get; set; }
        public Visibility PointsBalanceStackPanelVisibility { get; set; }
        public Visibility PointsBalanceSufficientMessageStackPanelVisibility { get; set; }
        public Visibility PointsBalanceTextVisibility { get; set; }
        public Visibility PointsEstimateVisibility { get; set; }
        public Visibility ServiceFeeTextVisibility { get; set; }
        public Visibility SignInButtonVisibility { get; set; }
        public Visibility SignInIncentiveTextVisibility { get; set; }
        public Visibility UpdateBagButtonVisibility { get; set; }
        public Visibility UsePointsButtonVisibility { get; set; }
        /// <summary>
        /// These flags start false, so the pay, promo code and use-points buttons stay disabled
        /// until the owner turns them on.
        /// </summary>
        public bool PayButtonEnabled { get; set; }
        public bool PromoCodeButtonEnabled { get; set; }
        public bool UsePointsButtonEnabled { get; set; }

        /// <summary>
        /// Each Process method only forwards to its event. A press with no subscriber is lost. With
        /// several subscribers they run in the order they subscribed, and an exception in one stops
        /// the rest.
        /// </summary>
        public void ProcessOnAddMovieButtonClicked() => OnAddMovieButtonClicked?.Invoke();
        public void ProcessOnBackButtonClicked() => OnBackButtonClicked?.Invoke();
        public void ProcessOnLoaded() => OnLoaded?.Invoke();
        public void ProcessOnPayButtonClicked() => OnPayButtonClicked?.Invoke();
        public void ProcessOnPointsBalanceInfoButtonClicked() => OnPointsBalanceInfoButtonClicked?.Invoke();
        public void ProcessOnPromoCodeButtonClicked() => OnPromoCodeButtonClicked?.Invoke();
        public void ProcessOnScanBraritoPlusQRCodeButtonClicked() => OnScanBraritoPlusQRCodeButtonClicked?.Invoke();
        public void ProcessOnSignInButtonClicked() => OnSignInButtonClicked?.Invoke();
        public void ProcessOnTermsAndPrivacyButtonClicked() => OnTermsAndPrivacyButtonClicked?.Invoke();
        public void ProcessOnUpdateBagButtonClicked() => OnUpdateBagButtonClicked?.Invoke();
        public void ProcessOnUsePointsButtonClicked() => OnUsePointsButtonClicked?.Invoke();
        public void ProcessOnViewBraritoPlusOfferButtonClicked() => OnViewBraritoPlusOfferButtonClicked?.Invoke();
        /// <summary>
        /// Passes the product and the parameter along unchanged. Neither is checked for null here.
        /// </summary>
        public void ProcessOnCancelBrowseItemModel(DisplayProductModel displayProductModel, object parameter) => OnCancelBrowseItemModel?.Invoke(displayProductModel, parameter);
        public void ProcessOnViewOfferDetailsButtonClicked(DisplayProductModel displayProductModel) => OnViewOfferDetailsButtonClicked?.Invoke(displayProductModel);
    }
}
