using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.UI.ControllersLogic
{
    /// <summary>
    /// Builds and pages the stored promo code list of a view, and records the presses on it.
    /// </summary>
    public class PromoListLogic
    {
        public PromoListLogic(IPromoListModel model)
        {
            Model = model;
        }

        public IPromoListModel Model { get; }

        /// <summary>
        /// Fills the model's list with the member's stored promo codes, each masked but for its last four characters
        /// (with maskCharacter), the one named selectedPromoName marked added. Brarito+ promo codes are listed only
        /// with includeBraritoPlusPromos; the member perks view and the apply promo view list them alike otherwise.
        /// Returns the codes listed.
        /// </summary>
        public static List<StoredPromoCodeModel> CreateOfferListItemModels(IPromoListModel model, IPersonalizationSession session, string selectedPromoName, char maskCharacter, bool isMemberPerksView, bool includeBraritoPlusPromos)
        {
            var braritoPlusPromos = session?.StoredPromoCodes?.GetBraritoPlusPromos() ?? new List<IStoredPromoCode>();
            var logic = new PromoListLogic(model);
            var items = (session?.StoredPromoCodes ?? new StoredPromoCodeCollection())
                .Where(code => includeBraritoPlusPromos || !braritoPlusPromos.Contains(code))
                .Select((code, index) => new StoredPromoCodeModel
                {
                    Logic = logic,
                    AdaButtonNumber = index + 1,
                    PromoCode = code.PromoCode,
                    MaskedPromoCode = Mask(code.PromoCode, maskCharacter),
                    PromoCodeDescription = code.CampaignName,
                    PromoCodeExpirationText = code.ExpirationText,
                    ExpirationDate = code.ExpirationDate ?? DateTime.MinValue,
                    IsBraritoPlusPromo = braritoPlusPromos.Contains(code),
                    IsAdded = !string.IsNullOrEmpty(selectedPromoName) && code.PromoCode == selectedPromoName
                }).ToList();
            model.StoredPromoCodes = new ObservableCollection<IPerksOfferListItem>(items);
            return items;
        }

        /// <summary>
        /// The page that holds the promo code added to the cart, or the first page.
        /// </summary>
        public static int FindPageOfSelectedPromo(IPromoListModel model)
        {
            int index = model.StoredPromoCodes.ToList().FindIndex(item => item is StoredPromoCodeModel code && code.IsAdded);
            return index < 0 ? 1 : index / Math.Max(1, model.PromosPerPage) + 1;
        }

        public void AddNextPagePressedAnalytics()
        {
            AddButtonPress("PromoListNextPage");
        }

        public void AddPreviousPagePressedAnalytics()
        {
            AddButtonPress("PromoListPreviousPage");
        }

        public void AddPageNumberPressedAnalytics()
        {
            AddButtonPress("PromoListPageNumber");
        }

        public void AddRemovePromoButtonPressedAnalytics(StoredPromoCodeModel promoCodeModel)
        {
            AddButtonPress(promoCodeModel.IsAdded ? "PromoListRemovePromo" : "PromoListAddPromo");
        }

        private static string Mask(string code, char maskCharacter)
        {
            if (string.IsNullOrEmpty(code) || code.Length <= 4)
                return code;
            return new string(maskCharacter, code.Length - 4) + code.Substring(code.Length - 4);
        }

        private static void AddButtonPress(string name)
        {
            ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent(name);
        }
    }

    /// <summary>
    /// The member perks view's tabs (perks, promo codes) and its cancel.
    /// </summary>
    public class MemberPerksLogic
    {
        private readonly PerksMemberInfo m_perksInfo;

        public MemberPerksLogic(MemberPerksModel model, PerksMemberInfo perksInfo, PromoListLogic promoLogic)
        {
            Model = model;
            m_perksInfo = perksInfo;
            PromoLogic = promoLogic;
            model.PerksSelected = true;
        }

        public MemberPerksModel Model { get; }
        public PromoListLogic PromoLogic { get; }
        public bool IsPerks => Model.PerksSelected;
        public bool IsPromo => Model.PromosSelected;

        public void PerksButtonCommand_Execute()
        {
            Select(perks: true, promos: false);
        }

        public void PromoButtonCommand_Execute()
        {
            Select(perks: false, promos: true);
        }

        public void CancelButtonCommand_Execute()
        {
            m_perksInfo?.CancelAction?.Invoke();
        }

        private void Select(bool perks, bool promos)
        {
            Model.PerksSelected = perks;
            Model.PromosSelected = promos;
            Model.BraritoPlusSelected = false;
        }
    }

    /// <summary>
    /// The member points view: which of the cart's titles are paid with points.
    /// </summary>
    public class MemberPointsLogic
    {
        private readonly PointsMemberInfo m_pointsInfo;

        public MemberPointsLogic(MemberPointsModel model, PointsMemberInfo pointsInfo)
        {
            Model = model;
            m_pointsInfo = pointsInfo;
            Info = pointsInfo;
        }

        /// <summary>
        /// The member's points of the points view last set up.
        /// </summary>
        public static PointsMemberInfo Info { get; private set; }

        public MemberPointsModel Model { get; }
        public string Name { get; set; }
        public Action<CartRoutedEventArgs> CartAction { get; set; }
        public Action PointsAction { get; set; }
        public Action CancelAction { get; set; }
        public Action ContinueAction { get; set; }

        public MemberPointsModel GetModel()
        {
            return Model;
        }

        public void CancelButtonCommand_Execute()
        {
            CancelAction?.Invoke();
        }

        public void ContinueButtonCommand_Execute()
        {
            ContinueAction?.Invoke();
        }

        public List<DisplayProductModel> GetSelectedCartItems()
        {
            return (Model.DisplayProductModels ?? new List<DisplayProductModel>()).Where(IsSelected).ToList();
        }

        public List<DisplayProductModel> GetUnselectedCartItems()
        {
            return (Model.DisplayProductModels ?? new List<DisplayProductModel>()).Where(item => !IsSelected(item)).ToList();
        }

        /// <summary>
        /// Chooses (add) or drops the cart title at index (from 1) for points; a title its points can't cover is
        /// refused and PointsAction tells the member.
        /// </summary>
        public void UpdatePointsInfo(int index, bool add)
        {
            var item = Model.DisplayProductModels?.ElementAtOrDefault(index - 1)?.Data as IRentalShoppingCartTitleItem;
            if (item == null)
                return;
            int points = item.LoyaltyPointsRecord?.PointsToRedeem ?? 0;
            if (add && !Model.SelectedProductIds.Contains(item.ProductId))
            {
                if (m_pointsInfo != null && points > m_pointsInfo.RemainingPoints)
                {
                    PointsAction?.Invoke();
                    return;
                }
                Model.SelectedProductIds.Add(item.ProductId);
                if (m_pointsInfo != null)
                    m_pointsInfo.RemainingPoints -= points;
            }
            else if (!add && Model.SelectedProductIds.Remove(item.ProductId) && m_pointsInfo != null)
            {
                m_pointsInfo.RemainingPoints += points;
            }
        }

        private bool IsSelected(DisplayProductModel model)
        {
            return model.Data is IRentalShoppingCartTitleItem item && Model.SelectedProductIds.Contains(item.ProductId);
        }
    }
}
