using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.UI.ControllersLogic;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A paged list of the member's stored promo codes (and offers).
    /// </summary>
    public interface IPromoListModel
    {
        ObservableCollection<IPerksOfferListItem> StoredPromoCodes { get; set; }
        int PromosPerPage { get; set; }
        int CurrentPageNumber { get; set; }
        int NumberOfPages { get; }
        List<IPerksOfferListItem> CurrentPagePromos { get; }
        DynamicRoutedCommand AddOrRemovePromoCommand { get; set; }
    }

    /// <summary>
    /// A stored promo code as the list shows it, masked, and whether it is applied to the cart.
    /// </summary>
    public class StoredPromoCodeModel : IPerksOfferListItem
    {
        public PromoListLogic Logic { get; set; }
        public int AdaButtonNumber { get; set; }
        public bool IsAdded { get; set; }
        public bool IsBraritoPlusPromo { get; set; }
        public string PromoCode { get; set; }
        public string MaskedPromoCode { get; set; }
        public string PromoCodeDescription { get; set; }
        public string PromoCodeExpirationText { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>
    /// The paging of a promo list model: its pages hold PromosPerPage items each.
    /// </summary>
    public abstract class PromoListModel : IPromoListModel
    {
        public ObservableCollection<IPerksOfferListItem> StoredPromoCodes { get; set; } = new ObservableCollection<IPerksOfferListItem>();
        public int PromosPerPage { get; set; } = 1;
        public int CurrentPageNumber { get; set; } = 1;
        public int NumberOfPages => Math.Max(1, (StoredPromoCodes.Count + Math.Max(1, PromosPerPage) - 1) / Math.Max(1, PromosPerPage));
        public List<IPerksOfferListItem> CurrentPagePromos => StoredPromoCodes.Skip((CurrentPageNumber - 1) * Math.Max(1, PromosPerPage)).Take(Math.Max(1, PromosPerPage)).ToList();
        public DynamicRoutedCommand AddOrRemovePromoCommand { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
        public string CancelButtonText { get; set; }
    }

    /// <summary>
    /// The member perks view: perks level and points, the stored promo codes, and the Brarito+ tab.
    /// </summary>
    public class MemberPerksModel : PromoListModel
    {
        public MemberPerksLogic Logic { get; set; }
        public TierType MemberTier { get; set; }
        public bool IsAdaMode { get; set; }
        public string HeaderText { get; set; }
        public string PerksButtonText { get; set; }
        public string PromosButtonText { get; set; }
        public string EmptyPromoListMessage { get; set; }
        public string PerksLevel { get; set; }
        public string PerksLevelMessage { get; set; }
        public string SnapshotPoints { get; set; }
        public string EarnedRewardsMessage { get; set; }
        public string SnapshotExpire { get; set; }
        public bool ShowPromoListMessage { get; set; }
        public string PromoListMessage { get; set; }
        public bool IsPromoCodeListVisible { get; set; }
        public bool IsEmptyPromoListMessageVisible { get; set; }
        public bool PerksSelected { get; set; }
        public bool PromosSelected { get; set; }
        public bool BraritoPlusSelected { get; set; }
        public int TabButtonsColumns { get; set; }
        public DynamicRoutedCommand InfoButtonCommand { get; set; }
        public string InfoButtonText { get; set; }
        public DynamicRoutedCommand HowPointsWorkButtonCommand { get; set; }
        public string HowPointsWorkButtonText { get; set; }
        public DynamicRoutedCommand DetailsCommand { get; set; }
        public DynamicRoutedCommand SeeBraritoPlusMoviesButtonCommand { get; set; }
        public DynamicRoutedCommand TermsButtonCommand { get; set; }
        public Visibility BraritoPlusButtonVisibility { get; set; }
        public string BraritoPlusButtonText { get; set; }
        public Visibility BraritoPlusPlanId1Visibility { get; set; }
        public Visibility BraritoPlusPlanId2Visibility { get; set; }
        public string BraritoPlusFreeMonthlyText { get; set; }
        public string BraritoPlusFreeThisMonthText { get; set; }
        public string BraritoPlusSeeMoviesText { get; set; }
        public string BraritoPlusChooseText { get; set; }
        public string BraritoPlusExtendedText { get; set; }
        public string BraritoPlusKeepText { get; set; }
        public string BraritoPlusExtraNightText { get; set; }
        public string BraritoPlusExtraThisMonthText { get; set; }
        public string BraritoPlusNeedAnotherText { get; set; }
        public string BraritoPlusAwardedText { get; set; }
        public string BraritoPlusPlanRenewsText { get; set; }
        public string BraritoPlusLegalText { get; set; }
        public string BraritoPlusTermsText { get; set; }
    }

    /// <summary>
    /// The apply promo view: the stored promo codes to apply, and entering one.
    /// </summary>
    public class ApplyPromoViewModel : PromoListModel
    {
        public PromoListLogic PromoLogic { get; set; }
        public string TitleText { get; set; }
        public string TopMessage { get; set; }
        public string EnterPromoButtonText { get; set; }
        public string EnterPromoMessage { get; set; }
        public DynamicRoutedCommand CancelCommand { get; set; }
        public DynamicRoutedCommand EnterPromoCommand { get; set; }
        public DynamicRoutedCommand NextPagePressedCommand { get; set; }
        public DynamicRoutedCommand PreviousPagePressedCommand { get; set; }
        public DynamicRoutedCommand PageNumberPressedCommand { get; set; }
        public DynamicRoutedCommand OnLoadedCommand { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The confirmation of a stored promo code before it is applied.
    /// </summary>
    public class PromoConfirmationViewModel
    {
        public string PromoCode { get; set; }
        public string MaskedPromoCode { get; set; }
        public string DescriptionText { get; set; }
        public string LegalText { get; set; }
        public string ApplyButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public DynamicRoutedCommand ApplyCommand { get; set; }
        public DynamicRoutedCommand CancelCommand { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }

    /// <summary>
    /// The member points view: the cart's titles that points can pay for, and the ones chosen.
    /// </summary>
    public class MemberPointsModel
    {
        public MemberPointsLogic Logic { get; set; }
        public object Data { get; set; }
        public string PointsTitle { get; set; }
        public string PointsMarketing { get; set; }
        public string PointsMessage { get; set; }
        public string CancelButtonText { get; set; }
        public string ContinueButtonText { get; set; }
        public List<DisplayProductModel> DisplayProductModels { get; set; }
        public List<long> SelectedProductIds { get; set; } = new List<long>();
        public List<long> EntryShoppingProductIds { get; set; } = new List<long>();
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }
    }

    /// <summary>
    /// Routes a cart item's choice on the points view to the view.
    /// </summary>
    public class CartRoutedEventArgs : RoutedEventArgs
    {
        public CartRoutedEventArgs(RoutedEvent routedEvent, object item) : base(routedEvent)
        {
            Item = item;
        }

        public object Item { get; }
    }
}

namespace Brarito.Rental.UI.Views
{
    using Brarito.Rental.UI.ControllersLogic;
    using Brarito.Rental.UI.Models;

    /// <summary>
    /// What the member perks view shows for the signed-in member; its model and logic are kept once built.
    /// </summary>
    public class PerksMemberInfo
    {
        public string TierName { get; set; }
        public uint Points { get; set; }
        public uint YearRentals { get; set; }
        public DateTime? ExpireDate { get; set; }
        public uint ExpirePoints { get; set; }
        public Action CancelAction { get; set; }
        public MemberPerksModel PerksModel { get; set; }
        public MemberPerksLogic PerksLogic { get; set; }
    }

    /// <summary>
    /// The member's points, the cart's redemption estimate, and the points view's model and logic once built.
    /// </summary>
    public class PointsMemberInfo
    {
        public uint Points { get; set; }
        public int RemainingPoints { get; set; }
        public Action ContinueAction { get; set; }
        public Brarito.Rental.Model.Loyalty.IEstimateRedemptionPointsResult EstimateRedemptionPoints { get; set; }
        public Action CancelAction { get; set; }
        public MemberPointsModel PointsModel { get; set; }
        public MemberPointsLogic PointsLogic { get; set; }
    }

    /// <summary>
    /// The stored promo code to confirm, and what applying or cancelling does.
    /// </summary>
    public class PromoConfirmationInfo
    {
        public StoredPromoCodeModel promoCodeModel { get; set; }
        public Action<string> ApplyPromoCodeAction { get; set; }
        public Action CancelAction { get; set; }
    }
}
