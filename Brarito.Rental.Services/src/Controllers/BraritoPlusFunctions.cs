/*
 * Decides which rental cart item gets the Brarito+ free one-night discount, and applies, swaps or
 * removes it. GetBestFreeOneNightRentalEligibleItem narrows the current cart's rent items to
 * eligible titles. ValidateAndSetFreeOneNightRental then checks that pick against multi-night
 * pricing, loyalty-point redemption and any existing promo. If there is no conflict,
 * SetFreeOneNightRental builds a full-price-discount promotion from the session's stored Brarito+
 * promo code and hands it to the promotion service. The cart, promotion service and
 * personalization session are fetched from the ServiceLocator and Session singletons on every
 * call. Removing the benefit resets item flags, the promo code, loyalty points to be earned and
 * the promotion service's promotion.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using System.Linq;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.Services.Promotion;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Services.Configuration;
using System.Windows.Media.Imaging;
using Brarito.Rental.Services.ShoppingCart;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Static helpers for the Brarito+ free one-night rental perk. All state is read from the
    /// shared cart, promotion service and personalization session, so nothing here is kept between
    /// calls.
    /// </summary>
    public class BraritoPlusFunctions
    {
        #region  Brarito+ benefit methods

        /// <summary>
        /// Returns the eligible item with the highest Price, preferring items that are neither
        /// multi-night priced nor being redeemed with loyalty points, and returns null when nothing
        /// is eligible. Example: eligible items are a 3.99 multi-night item and a 1.99 regular
        /// item; only the 1.99 item is in the preferred set, so it is returned. The full list is
        /// used only when every eligible item is loyalty-redeemed or multi-night priced.
        /// </summary>
        public static IRentalShoppingCartTitleItem GetBestFreeOneNightRentalEligibleItem()
        {
            IRentalShoppingCartTitleItem retVal = null;
            List<IRentalShoppingCartTitleItem> eligibleFreeOneNightRentalItems = GetEligibleFreeOneNightRentalItems();
            if (eligibleFreeOneNightRentalItems != null && eligibleFreeOneNightRentalItems.Count > 0)
            {
                List<IRentalShoppingCartTitleItem> itemsToSelectFrom = eligibleFreeOneNightRentalItems;

                // Prefer items that aren't loyalty points or multi-night priced
                List<IRentalShoppingCartTitleItem> nonLPsMultiNightPriced = eligibleFreeOneNightRentalItems
                    .Where(x => x?.LoyaltyPointsRecord?.ToBeRedeemed != true && x?.PricingRecord?.IsMultiNightPrice != true)
                    .ToList();

                if (nonLPsMultiNightPriced != null && nonLPsMultiNightPriced.Count > 0)
                {
                    // Take the non LP and multi-night pricing free items if available.
                    itemsToSelectFrom = nonLPsMultiNightPriced;
                }

                // From these items, choose the most expensive one.
                retVal = itemsToSelectFrom.FirstOrDefault(x => x.Price == itemsToSelectFrom.Max(y => y.Price));
            }

            return retVal;
        }

        /// <summary>
        /// cancelAction is wired to both the cancel and close buttons of the popup.
        /// continueInSpiteOfConflictAction runs only after the benefit has been cleared.
        /// noConflictContinue runs at once when no free rental is selected.
        /// </summary>
        public static void ValidatePromoWillNotConflictWithBraritoPlusBenefit(Action cancelAction,
            Action continueInSpiteOfConflictAction,
            Action noConflictContinue)
        {
            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

            // A null cart or a null cart service takes the else branch, so the no-conflict
            // continuation runs.
            if (rentalShoppingCart?.HasBraritoPlusFreeOneNightRentalSelected == true)
            {
                MessagePopupViewController.ShowSwapBraritoPlusBenefitForPromoMessage(cancelAction,
                cancelAction,
                () =>
                {
                    LogHelper.Instance.Log("Removing Brarito+ benefit(s) to allow use of promo.");
                    // The benefit is removed before the continuation runs, so the promo flow
                    // starts with a cart that holds no Brarito+ promotion.
                    ClearFreeOneNightRental();
                    continueInSpiteOfConflictAction?.Invoke();
                });
            }
            else
            {
                // proceed with the call now
                noConflictContinue?.Invoke();
            }
        }

        /// <summary>
        /// Checks run in this order: multi-night price, then loyalty-point redemption, then a
        /// non-Brarito+ promo on the cart; only if none match is the benefit applied. A null item
        /// passes the first two checks because null never equals true.
        /// </summary>
        public static void ValidateAndSetFreeOneNightRental(IRentalShoppingCartTitleItem bestFreeOneNightRentalEligibleItem,
            bool showConfirmationMessage,
            string afterSuccessUnwindToViewName)
        {
            IRentalShoppingCart cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            if (bestFreeOneNightRentalEligibleItem?.PricingRecord?.IsMultiNightPrice == true)
            {
                string contextMessage = "Failed to add Brarito+ Free 1 night rental discount.  Eligible item is using mulit-night pricing.";
                LogHelper.Instance.Log(contextMessage);
                // The same action is passed for every popup button, so any way of dismissing the
                // error unwinds to the named view.
                Action theAction = () =>
                {
                    OrchestrationService.UnwindToSafe(afterSuccessUnwindToViewName, true, contextMessage);
                };

                MessagePopupViewController.ShowBraritoPlusMultiNightPriceErrorMessage(theAction, theAction);
            } 
            else if (bestFreeOneNightRentalEligibleItem?.LoyaltyPointsRecord?.ToBeRedeemed == true)
            {
                string contextMessage = "Failed to add Brarito+ Free 1 night rental discount.  Eligible item already being redeemed with perks points.";
                LogHelper.Instance.Log(contextMessage);
                Action theAction = () =>
                {
                    OrchestrationService.UnwindToSafe(afterSuccessUnwindToViewName, true, contextMessage);
                };

                MessagePopupViewController.ShowBraritoPlusPerksPointErrorMessage(theAction, theAction, theAction);
            }
            else if (cart?.Promotion != null && cart.Promotion.IsBraritoPlusFreeOneNightRental != true)
            {
                // Promo already being used that is not a Brarito+ status benefit
                string contextMessage = "ApplyPromoView failed to add Brarito+ Free 1 night rental discount.  Eligible item already being redeemed with promo.";
                LogHelper.Instance.Log(contextMessage);
                // Only the accept path changes the cart: it swaps and then unwinds to the named
                // view, or goes back one view when no name was given. The other buttons just go
                // back.
                Action afterClose = () =>
                {
                    SwapPromoForBraritoPlusFreeOneNightRental(bestFreeOneNightRentalEligibleItem);
                    if (!string.IsNullOrEmpty(afterSuccessUnwindToViewName))
                    {
                        OrchestrationService.UnwindToSafe(afterSuccessUnwindToViewName, true, contextMessage);
                    }
                    else
                    {
                        OrchestrationService.ViewGoBackSafe(contextMessage);
                    }
                };

                Action theAction = () =>
                {
                    OrchestrationService.ViewGoBackSafe(contextMessage);
                };

                MessagePopupViewController.ShowSwapPromoForBraritoPlusBenefitMessage(theAction, theAction, afterClose);
            }
            else
            {
                // No conflicting promo.  Carry on with free rental benefit.
                SetFreeOneNightRental(bestFreeOneNightRentalEligibleItem);
                // When no confirmation is requested, the benefit is set but no navigation happens
                // here.
                if (showConfirmationMessage)
                {
                    Action afterClose = () =>
                    {
                        // With an empty view name, closing the confirmation leaves the current
                        // view in place.
                        if (!string.IsNullOrEmpty(afterSuccessUnwindToViewName))
                        {
                            OrchestrationService.UnwindToSafe(afterSuccessUnwindToViewName, true, "ApplyPromoView added Brarito+ Free 1 night rental");
                        }
                    };

                    OrchestrationService.SetCurrentUICulture();
                    MessagePopupViewController.ShowBraritoPlusFreeOneNightRentalApplied(afterClose);
                }
            }
        }

        /// <summary>
        /// Nothing happens unless there is a cart and the item's own TitleProduct is Brarito+
        /// eligible. The rollup product that GetEligibleFreeOneNightRentalItems also accepts is not
        /// consulted here.
        /// </summary>
        public static void SwapPromoForBraritoPlusFreeOneNightRental(IRentalShoppingCartTitleItem freeOneNightRentalShoppingCartItem)
        {
            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            if (rentalShoppingCart != null && freeOneNightRentalShoppingCartItem?.TitleProduct?.IsBraritoPlusEligible == true)
            {
                LogHelper.Instance.Log($"Swapping cart promo for Brarito+ Free 1 night rental on product id {freeOneNightRentalShoppingCartItem?.ProductId}");
                // The ClearFreeOneNightRental call inside SetFreeOneNightRental clears the cart
                // promo code only when some item is already flagged. This explicit clear removes a
                // promo that has no link to the benefit.
                rentalShoppingCart.ClearPromoCode();
                SetFreeOneNightRental(freeOneNightRentalShoppingCartItem);
                
            }
        }        

        /// <summary>
        /// Clearing first keeps at most one cart item flagged, because ClearFreeOneNightRental
        /// resets every flag. With a null item or no stored Brarito+ code, the call ends with the
        /// benefit removed and nothing set.
        /// </summary>
        private static void SetFreeOneNightRental(IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            // Clear any promo or other Brarito+ free 1 night rental stuff
            ClearFreeOneNightRental();

            if (rentalShoppingCartItem != null)
            {
                // Create this Brarito+ promotion and shove it in the promotion service
                IPromotion braritoPlusPromotion = CreateBraritoPlusPromotion(rentalShoppingCartItem);
                // The promotion is null when the session holds no stored Brarito+ code; the item
                // is then left unflagged.
                if (braritoPlusPromotion != null)
                {
                    IPromotionService promotionService = ServiceLocator.Instance.GetService<IPromotionService>();

                    // flag the cart item
                    rentalShoppingCartItem.IsBraritoPlusFreeOneNightRental = true;

                    LogHelper.Instance.Log($"Setting Brarito+ Free 1 night rental on product id {rentalShoppingCartItem?.ProductId}");

                    promotionService?.SetPromotion(braritoPlusPromotion);

                    IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
                    // Items are matched by reference. An item that is not in the cart is still
                    // flagged and its promotion still set, but no change notification is raised.
                    if (rentalShoppingCart != null && rentalShoppingCart.Items.Any(x => x == rentalShoppingCartItem))
                    {
                        rentalShoppingCart.TriggerChangeNotification();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a promotion whose discount equals the item's full price. For example, a 4.99 item
        /// gets PromotionAmount 4.99 and Price 4.99, making the night free. Returns null when the
        /// session holds no Brarito+ stored promo code.
        /// </summary>
        private static IPromotion CreateBraritoPlusPromotion(IRentalShoppingCartTitleItem rentalShoppingCartTitleItem)
        {
            IPromotion returnValue = null;

            // There is only ever one of these stored with the status benefit.
            IStoredPromoCode storedPromoCode = Session.Session.Instance?.PersonalizationSession?.StoredPromoCodes?.GetBraritoPlusPromos()?.FirstOrDefault();
            if (storedPromoCode != null)
            {
                // The same item is both the only qualifying item and the only promotion item, so
                // the discount applies to that one title.
                returnValue = new Promotion.Promotion()
                {
                    ActionCode = PromotionActionCode.ActivePromoWithPromoPrice,
                    CampaignId = storedPromoCode.CampaignId,
                    DiscountType = DiscountType.DiscountPrice,
                    Name = storedPromoCode.PromoCode,
                    QualifyingItems = new List<IRentalShoppingCartTitleItem>() { rentalShoppingCartTitleItem },
                    PromotionItems = new List<IPromotionItem>()
                    {
                        new PromotionItem()
                        {
                            RentalShoppingCartItem = rentalShoppingCartTitleItem,
                            PromotionAmount = rentalShoppingCartTitleItem.Price
                        }
                    },
                    Price = rentalShoppingCartTitleItem.Price,
                    Quantity = 1,
                    Intent = PromotionIntentCode.FitnessForDurationMatching
                };
            }

            else
            {
                LogHelper.Instance.Log($"Error in {nameof(BraritoPlusFunctions)}.{nameof(CreateBraritoPlusPromotion)}:  Unable to create Brarito+ promotion from StoredPromos list.");
            }

            return returnValue;
        }

        /// <summary>
        /// Every flagged title item is unflagged, and each flagged item also clears the cart promo
        /// code and loyalty points to be earned. The promotion service's promotion and the cart's
        /// loyalty points to be earned are then cleared whether or not any item was flagged.
        /// </summary>
        public static void ClearFreeOneNightRental()
        {
            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            rentalShoppingCart?.TitleItems.ForEach(x =>
            {
                if (x != null && x.IsBraritoPlusFreeOneNightRental)
                {
                    x.IsBraritoPlusFreeOneNightRental = false;
                    LogHelper.Instance.Log($"Removing Brarito+ Free 1 night rental from product id {x?.ProductId}");
                    rentalShoppingCart?.ClearPromoCode();
                    rentalShoppingCart?.ClearLoyaltyPointsToBeEarned();
                }
            });

            ServiceLocator.Instance.GetService<IPromotionService>()?.ClearPromotion();

            rentalShoppingCart?.ClearLoyaltyPointsToBeEarned();
        }

        /// <summary>
        /// Returns null when there is no cart or TitleItems is null. Otherwise it returns the
        /// rent-action items whose title product or rollup product is Brarito+ eligible. Items with
        /// any other action are excluded.
        /// </summary>
        private static List<IRentalShoppingCartTitleItem> GetEligibleFreeOneNightRentalItems()
        {
            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

            // get eligible items in cart
            if (rentalShoppingCart == null)
            {
                return null;
            }

            if (rentalShoppingCart.TitleItems == null)
            {
                return null;
            }

            IEnumerable<IRentalShoppingCartTitleItem> freeRentalEligibleItems = rentalShoppingCart.TitleItems.Where(x =>
            {
                IKioskProduct outRollupProduct = null;
                // The rollup lookup runs for every item before the action check. With no data
                // service, outRollupProduct stays null and only the title product's flag counts. A
                // product that is not an ITitleRollupProduct becomes null through the as cast.
                dataService?.GetTitleRollupProduct(x.TitleRollupProductGroupId, out outRollupProduct);
                ITitleRollupProduct titleRollupProduct = outRollupProduct as ITitleRollupProduct;

                if (x.Action == RentalShoppingCartItemAction.Rent)
                {
                    return (x.TitleProduct?.IsBraritoPlusEligible ?? false) || titleRollupProduct?.IsBraritoPlusEligible == true;
                }

                return false;
            });

            if (freeRentalEligibleItems == null)
            {
                return null;
            }

            return freeRentalEligibleItems.ToList();
        }

        private static IBraritoPlusSession BraritoPlusSession => Session.Session.Instance?.PersonalizationSession?.BraritoPlusSession;
        /// <summary>
        /// False whenever any link in the session chain is null.
        /// </summary>
        public static bool HasActiveSubscription => BraritoPlusSession?.HasActiveSubscription == true;

        public static bool CanShowBraritoPlusRedemption
        {
            get
            {
                // The configuration chain is read without null checks. Both the redemption setting
                // and an active subscription are required.
                return Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption
                    && HasActiveSubscription;
            }
        }

        /// <summary>
        /// Null when the session or its plan info is missing.
        /// </summary>
        public static BraritoPlusSubscriptionTier? BraritoPlusSubscriptionTier => Session.Session.Instance?.PersonalizationSession?.BraritoPlusSession?.BraritoPlusPlanInfo?.SubscriptionTier;

        /// <summary>
        /// True exactly when NumberOfFreeOneNightRentalsAvailable would be above zero.
        /// </summary>
        public static bool IsFreeOneNightRentalAvailable =>
            Session.Session.Instance?.PersonalizationSession?.StoredPromoCodes?.GetBraritoPlusPromos()?.Any() == true;

        public static int NumberOfFreeOneNightRentalsAvailable =>
            Session.Session.Instance?.PersonalizationSession?.StoredPromoCodes?.GetBraritoPlusPromos()?.Count() ?? 0;

        public static bool IsTitleProductSelectedBraritoPlusFreeOneNightRental(ITitleProduct titleProduct)
        {
            bool result = false;
            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance?.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            // Rollup products always give false.
            if (rentalShoppingCart != null && titleProduct != null && !(titleProduct is ITitleRollupProduct))
            {
                // The include flags stop flash-deal, loyalty-redeemed, multi-night and
                // discount-restricted items from being filtered out. The first cart item with the
                // product id decides the result.
                IRentalShoppingCartTitleItem rentalShoppingCartItem = rentalShoppingCart.GetTitleItemsByCriteria(new RentalShoppingCartFilterCriteria()
                {
                    IncludeProducts = new List<long>() { titleProduct.ProductId },
                    IncludeFlashDeals = true,
                    IncludeLoyaltyRedeemedItems = true,
                    IncludeMultiNightPricedItems = true,
                    IncludeDiscountRestrictionItems = true,
                }).FirstOrDefault();
                result = rentalShoppingCartItem?.IsBraritoPlusFreeOneNightRental ?? false;
            }

            return result;
        }

        public static bool CanAddBraritoPlusFreeOneNightRental
        {
            get
            {
                bool results = false;
                IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
                if (rentalShoppingCart != null)
                {
                    // A full cart blocks the benefit only when no free rental is already selected.
                    // At least one stored code and an active subscription are required in every
                    // case.
                    results = (HasActiveSubscription
                        && IsFreeOneNightRentalAvailable
                        && (rentalShoppingCart.IsFull == false || rentalShoppingCart.HasBraritoPlusFreeOneNightRentalSelected));
                }

                return results;
            }
        }

        #endregion Brarito+ benefit methods

        #region Brarito+ offer

        /// <summary>
        /// Shows a dialog with a QR image of the offer URL and the display code as text; both
        /// dialog actions go back one view. If either resource is empty or no image is returned,
        /// the failure is logged and no dialog is shown.
        /// </summary>
        public static void ShowBraritoPlusQRCode()
        {
            string offerCode = UI.Properties.Resources.brarito_plus_qr_code_disiplay_url;
            string offerUrl = UI.Properties.Resources.brarito_plus_qr_code_url;

            if (!string.IsNullOrEmpty(offerCode) && !string.IsNullOrEmpty(offerUrl))
            {
                BitmapImage qrCode = ServiceLocator.Instance.GetService<Model.KioskClientService.IKioskClientService>()?.QRCodeUtilities?.GetQRCodeImage(offerUrl, true);
                if (qrCode != null)
                {
                    Action theAction = () =>
                    {
                        OrchestrationService.ViewGoBackSafe("QR Code Done");
                    };

                    MessagePopupViewController.ShowQRCodeDialog(qrCode, offerCode, theAction, theAction);
                }
                else
                {
                    LogHelper.Instance.Log("Unable to get Brarito+ offer QR code image for url " + offerUrl);
                }
            }
            else
            {
                LogHelper.Instance.Log("Brarito+ offer QR code url is null");
            }
        }

        #endregion Brarito+ offer

    } 
}
