/*
 * Plain parameter objects that a caller fills in and passes to a view or popup when showing it.
 * They carry data to display, analytics names, and Action or Func callbacks for continue, cancel,
 * close or timeout. None of them has a constructor, logic or validation, so any property left
 * unset keeps its default: null references, false or zero. SignInCancelButtonTypes selects which
 * cancel button setting PhoneAndPinInfo carries.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    public class ApplyPromoInfo
    {
        public Action<string> ApplyPromoCodeAction { get; set; }
    }

    public class BrowseViewParameters
    {
        public string ViewAnalyticsName { get; set; }
    }

    public class PleaseWaitParameters
    {
        public string MessageText { get; set; }

        /// <summary>
        /// Called with the view once it shows the message.
        /// </summary>
        public System.Action<System.Windows.FrameworkElement> CallbackAction { get; set; }
    }

    /// <summary>
    /// The animated disc return: what to do when it times out or the customer presses "Got it".
    /// </summary>
    public class AnimatedDiscReturnViewParameter
    {
        public System.Action TimeoutAction { get; set; }
        public System.Action GotItButtonAction { get; set; }
        public string ViewAnalyticsName { get; set; }
    }

    public class LeadGenerationOfferConfirmationViewParameters
    {
        public Action ContinueAction { get; set; }
    }

    public class AvodLeadGenerationOfferViewParameters
    {
        public string EmailAddress { get; set; }
        public OptInConfirmationStatus OptInConfirmationStatus { get; set; }
        public Action ContinueAction { get; set; }
    }

    public class BraritoPlusLeadGenerationOfferViewParameters
    {
        public string EmailAddress { get; set; }
        public OptInConfirmationStatus OptInConfirmationStatus { get; set; }
        public Action ContinueAction { get; set; }
    }

    public class MultiNightPricingPopupInfo
    {
        public ITitleProduct TitleProduct { get; set; }
        public string ShownFromView { get; set; }
        public string ViewAnalyticsName { get; set; }
    }

    public class OfferAbandonConfirmInfo
    {
        public bool IsInCart { get; set; }
        public Action ContinueAction { get; set; }
    }

    public class PerksPopupInfo
    {
        /// <summary>
        /// Points and YearRentals are unsigned, so these counts cannot be negative. An unset value
        /// is zero.
        /// </summary>
        public uint Points { get; set; }
        public uint YearRentals { get; set; }
        public string TierName { get; set; }
    }

    public class RemoveCardViewParameters
    {
        public bool IsQuickChip { get; set; }
        public Action ContinueAction { get; set; }
    }

    public class SignInThanksViewParameters
    {
        public int DelaySeconds { get; set; }
        public string EmailAddress { get; set; }
        public bool PopOnlyOnViewGoBack { get; set; }
        public Action ContinueAction { get; set; }
    }

    public class ReturnVisitPromoOfferViewParameters
    {
        public string PromoCode { get; set; }
        public ReturnPromoType PromoType { get; set; }
        /// <summary>
        /// Amount is nullable, so an offer can carry no amount at all. ExpirationDate is not
        /// nullable and stays DateTime.MinValue when unset.
        /// </summary>
        public decimal? Amount { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Action CloseAction { get; set; }
    }

    public class RecommendedTitlesPopupInfo
    {
        public IRecommendedTitles RecommendedTitles { get; set; }
        /// <summary>
        /// This defaults to 0 when unset. Nothing here limits it to the number of titles in
        /// RecommendedTitles.
        /// </summary>
        public int NumberOfTitlesToShow { get; set; }
        public string ShownFromView { get; set; }
    }

    /// <summary>
    /// Cancel has the value 0. A PhoneAndPinInfo whose SignInCancelButtonType is never set
    /// therefore carries Cancel.
    /// </summary>
    public enum SignInCancelButtonTypes
    {
        Cancel,
        ContinueCancel
    }

    public class PresentOffersViewInfo
    {
        public List<CustomerOffer> CustomerOffers { get; set; }
        /// <summary>
        /// This callback receives the chosen CustomerOffer. CancelAction and TimeoutAction take no
        /// argument.
        /// </summary>
        public Action<CustomerOffer> ContinueAction { get; set; }
        public Action CancelAction { get; set; }
        public Action TimeoutAction { get; set; }
    }

    public class PhoneAndPinInfo
    {
        public SignInCancelButtonTypes SignInCancelButtonType { get; set; }
        public string MobilePhoneNumber { get; set; }
        public bool IsSignUp { get; set; }
        public SignUpFlowContext SignUpFlowContext { get; set; }
        public bool ShowTextClubOption { get; set; }
        public string IdleTimerName { get; set; }
        /// <summary>
        /// The second argument is a SecureString, so that value is never passed as an ordinary
        /// string. The first is a string and the third a flag.
        /// </summary>
        public Action<string, SecureString, bool> SignInAction { get; set; }
        public Action ContinueAction { get; set; }
        public PhoneAndPinViewModel PhoneAndPinViewModel { get; set; }
    }

    public class TitleDetailsFullDetailsPopupViewInfo
    {
        public DisplayProductModel DisplayProductModel { get; set; }
    }

    public class TitleDetailsWatchOptionsPopupViewParameter
    {
        public DisplayProductModel DisplayProductModel { get; set; }
    }

    public class NewCartConfirmviewParameters
    {
        public CustomerOffer SelectedOffer { get; set; }
    }

    /// <summary>
    /// The parameter of the promo offer browse view: the products the offer applies to, its price
    /// calculation, and the continue, cancel and timeout actions.
    /// </summary>
    public class PromoOfferBrowseInfo
    {
        public string OfferTitleText { get; set; }
        public List<ITitleProduct> applicableProducts { get; set; }
        /// <summary>
        /// Takes one price and returns another, with no rounding done here. For example, a function
        /// p =&gt; p - 1m would map 3.99 to 2.99.
        /// </summary>
        public Func<decimal, decimal> DiscountedPriceCalc { get; set; }
        public bool AllowMnp { get; set; }
        public bool IsPurchase { get; set; }
        /// <summary>
        /// Receives the chosen ITitleProduct. CancelAction and TimeoutAction take no argument.
        /// </summary>
        public Action<ITitleProduct> ContinueAction { get; set; }
        public Action CancelAction { get; set; }
        public Action TimeoutAction { get; set; }
    }
}
