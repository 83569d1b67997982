/*
 * Shows the return-visit promotion offer and turns it into a shopping cart promotion when the user
 * accepts. ConfigureReturnVisitPromoOfferView stores the promo code, type, amount and close action
 * in static fields, because the button handlers and the timeout callback take no arguments and
 * read those fields later; each configure overwrites them. A named timer runs the close action on
 * timeout, and LeaveReturnVisitPromoOfferView stops and removes that timer and restarts the idle
 * timer. Use Now closes the offer, builds a promotion, starts a rental session on the browse view
 * and applies the promotion to the current cart.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Rental.Services.Promotion;
using Brarito.Rental.Services.Session;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class ReturnVisitPromoOfferViewController : BaseViewController
    {
        private static string _promoCode;
        private static ReturnPromoType _promoType;
        private static decimal? _amount;
        private static Action _closeAction;

        public static void ConfigureReturnVisitPromoOfferView(ReturnVisitPromoOfferViewParameters returnVisitPromoOfferViewParameters)
        {
            // The idle timer is stopped and the offer timer started before the view is checked, so
            // both happen even when no view user control is found.
            StopIdleTimer();
            CreateAndStartTimer();
            var view = GetViewUserControl();
            if (view != null)
            {
                var viewModel = new ReturnVisitPromoOfferViewModel();
                _promoType = returnVisitPromoOfferViewParameters.PromoType;
                viewModel.TitleText = Resources.return_visit_promo_offer_title_text;
                // A free rental shows the free-amount text; any other type formats Amount into the
                // amount template, where a null Amount formats as empty.
                viewModel.AmountText = returnVisitPromoOfferViewParameters.PromoType == ReturnPromoType.FreeRental ? Resources.return_visit_promo_offer_free_amount_text : string.Format(Resources.return_visit_promo_offer_amount_text, returnVisitPromoOfferViewParameters.Amount);
                _amount = returnVisitPromoOfferViewParameters.Amount;
                viewModel.MessageText = returnVisitPromoOfferViewParameters.PromoType == ReturnPromoType.FreeRental ? Resources.return_visit_promo_offer_free_message_text : Resources.return_visit_promo_offer_message_text;
                viewModel.EligibleText = returnVisitPromoOfferViewParameters.PromoType == ReturnPromoType.FreeRental ? Resources.return_visit_promo_offer_free_eligible_text : string.Empty;
                // The promo code does not get its own line: PromoCodeText stays empty, and the
                // formatted code is joined to the expiration text with " - " in ExpirationText.
                var promoCodeText = string.Format(Resources.return_visit_promo_offer_promo_code_text, returnVisitPromoOfferViewParameters.PromoCode);
                viewModel.PromoCodeText = string.Empty;
                _promoCode = returnVisitPromoOfferViewParameters.PromoCode;
                var expirationText = string.Format(Resources.return_visit_promo_offer_expiration_text, returnVisitPromoOfferViewParameters.ExpirationDate);
                viewModel.ExpirationText = string.Format(promoCodeText + " - " + expirationText);
                viewModel.LegalText = returnVisitPromoOfferViewParameters.PromoType == ReturnPromoType.FreeRental ? Resources.return_visit_promo_offer_first_night_free_legal_text : Resources.return_visit_promo_offer_legal_text;
                viewModel.CloseButtonText = Resources.close_button.ToUpper();
                viewModel.UseNowButtonText = Resources.use_now_button_text.ToUpper();
                _closeAction = returnVisitPromoOfferViewParameters.CloseAction;
                // Handlers are attached to this new view model but are static, so every view model
                // calls back into the same shared fields.
                viewModel.OnCloseButtonClicked += ReturnVisitPromoOfferViewModel_OnCloseButtonClicked;
                viewModel.OnUseNowButtonClicked += ReturnVisitPromoOfferViewModel_OnUseNowButtonClicked;
                view.DataContext = viewModel;
            }
        }

        public static void LeaveReturnVisitPromoOfferView()
        {
            StopAndRemoveTimer();
            StartIdleTimer();
        }

        private static void CreateAndStartTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The timeout comes from the orchestration service's "long" setting, with 40000 passed
            // alongside; the same value is used for both timing arguments and is reported in the
            // timeout event.
            int timeOut = OrchestrationService.TTSGetTimeout("long", 40000);
            var timer = timerService?.CreateTimer("ReturnVisitPromoOfferViewTimer", timeOut, timeOut, (o) =>
            {
                AnalyticsService?.AddTimeoutEvent(timeOut);

                // On timeout the stored close action runs; the timer itself is removed only by
                // LeaveReturnVisitPromoOfferView.
                _closeAction?.Invoke();
            });
            timer?.Start();
        }

        private static void StopAndRemoveTimer()
        {
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The timer is looked up by the name it was created with; a missing service or timer
            // turns these calls into no-ops.
            var timer = timerService?.GetTimer("ReturnVisitPromoOfferViewTimer");
            timer?.Stop();
            timerService?.RemoveTimer("ReturnVisitPromoOfferViewTimer");
        }

        private static void ReturnVisitPromoOfferViewModel_OnCloseButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("ReturnVisitPromoOfferClose");

            _closeAction?.Invoke();
        }

        private static void ReturnVisitPromoOfferViewModel_OnUseNowButtonClicked()
        {
            AnalyticsService?.AddButtonPressEvent("ReturnVisitPromoOfferUseNow");

            // The close action runs before the promotion is built or checked, so it runs even when
            // the stored code is empty or the amount is invalid and no promotion follows.
            _closeAction?.Invoke();

            var promotion = CreatePromotionFromReturnVisitPromo(_promoCode, _promoType, _amount);

            if (promotion != null)
            {
                // The session is started, the browse state reset to defaults and the browse view
                // shown first. The promotion is set after that, and the current cart, if any, then
                // revalidates its promo code, updates its service fee and clears loyalty points to
                // be earned.
                OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView), AnalyticsSessionType.RentalSessionReturnVisit);
                Session.Session.Instance?.BrowseState?.SetDefaultBrowseStateSet();
                OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());

                PromotionService.Instance?.SetPromotion(promotion);
                var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                shoppingCartService?.CurrentRentalShoppingCart?.ValidateAndUpdatePromoCode();
                shoppingCartService?.CurrentRentalShoppingCart?.UpdateServiceFee();
                shoppingCartService?.CurrentRentalShoppingCart?.ClearLoyaltyPointsToBeEarned();
            }
        }

        /// <summary>
        /// Returns null unless the code is non-empty and the type is either FreeRental or Amount
        /// with a value above 0; a null amount fails the lifted comparison. For example, Amount
        /// with 5 gives Price and OriginalPrice of 5, Discount intent and AllowFullDiscount true.
        /// FreeRental gives prices of 0, Free intent and AllowFullDiscount false. Amount with 0 or
        /// null, or any other type, gives null.
        /// </summary>
        private static IPromotion CreatePromotionFromReturnVisitPromo(string promoCode, ReturnPromoType promoType, decimal? amount)
        {
            if (!string.IsNullOrEmpty(promoCode) && ((promoType == ReturnPromoType.Amount && amount > 0) || promoType == ReturnPromoType.FreeRental))
            {
                var promotion = new Promotion.Promotion
                {
                    Name = promoCode,
                    OriginalPrice = promoType == ReturnPromoType.FreeRental ? 0 : amount.GetValueOrDefault(),
                    Price = promoType == ReturnPromoType.FreeRental ? 0 : amount.GetValueOrDefault(),
                    Quantity = 1,
                    Intent = promoType == ReturnPromoType.FreeRental ? PromotionIntentCode.Free : PromotionIntentCode.Discount,
                    OriginalPercent = 0,
                    Percent = 0,
                    RentQuantity = 0,
                    RentFormat = null,
                    GetQuantity = 0,
                    GetFormat = null,
                    CampaignTitles = null,
                    ProductTypeId = null,
                    FormatIds = null,
                    ActionCode = PromotionActionCode.ReturnOffer,
                    AllowFullDiscount = promoType != ReturnPromoType.FreeRental,
                    DefaultPromo = null,
                    CampaignId = 0,
                    IsReturnVisit = true
                };

                return promotion;
            }

            return null;
        }
    }
}
