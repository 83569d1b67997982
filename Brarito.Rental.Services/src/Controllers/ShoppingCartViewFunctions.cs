/*
 * Decides which screen or popup a kiosk customer sees on opening the shopping cart, and removes
 * items from that cart. ViewShoppingCart checks in a fixed order: a return-visit ineligible
 * warning, then an in-cart promotional offer, then Blu-ray and game upsell dialogs. It shows the
 * cart view only when none of these applies. ShowInCartOfferMessage marks the offer as made and
 * wires timeout, decline and accept callbacks that apply a promotion, cancel the offer, start
 * checkout, or send the customer back to browsing with filters taken from the promotion's action
 * rule. RemoveItemFromShoppingCart finds the matching title or subscription line; in
 * title-marketing mode it first tests a temporary copy of the cart without that item and warns the
 * customer if the in-cart promotion would no longer hold.
 */
using System;
using System.Linq;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using static Brarito.Rental.Services.Promotion.PromotionRule;
using Brarito.Rental.Services.Session;
using Brarito.Rental.Services.ViewDefinitions;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using IViewService = Brarito.KioskEngine.ComponentModel.IViewService;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// All members are static and hold no fields of their own; services are resolved through the
    /// service locator and browse state through the session singleton each time they are used.
    /// </summary>
    public class ShoppingCartViewFunctions
    {
        /// <summary>
        /// Every branch returns after showing something, so each call shows at most one warning,
        /// offer popup, upsell dialog or the cart view, in that priority.
        /// </summary>
        public static void ViewShoppingCart()
        {
            // Reset on every entry, whichever branch below ends up being taken.
            BrowseState.IsShoppingCartFullMessagesOpen = false;
            // Null when the cart service is not registered; the upsell checks below guard against
            // that, so a missing cart skips straight to the cart view.
            var rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;

            // A missing PromotionService counts as no warning. The three callbacks handle timeout,
            // back and continue, as their log texts show. Timeout and continue return to the cart
            // view after going back, while back only goes back, so the cart is never shown.
            if (PromotionService.Instance?.NeedToShowReturnVisitIneligibleCartWarning ?? false)
            {
                BrowseState.ReturnVisitIneligibleCartWarningShown = true;
                MessagePopupViewController.ShowPromoCodeReturnVisitIneligibleCartWarning(Rental.UI.Properties.Resources.check_out_button_text,
                    () =>
                    {
                        OrchestrationService.ViewGoBackSafe(
                            "ShowPromoCodeReturnVisitIneligibleCartWarning time out", false);
                        OrchestrationService.ViewShow("shopping_cart_view");
                        return;
                    },
                    () =>
                    {
                        OrchestrationService.ViewGoBackSafe(
                            "ShowPromoCodeReturnVisitIneligibleCartWarning back", false);
                        return;
                    }, () =>
                    {
                        OrchestrationService.ViewGoBackSafe(
                            "ShowPromoCodeReturnVisitIneligibleCartWarning continue", false);
                        OrchestrationService.ViewShow("shopping_cart_view");
                        return;
                    });
                return;
            }

            // In-cart offers count as enabled when the client service or its campaign is
            // unavailable, because the null fallback is true.
            var shouldShowAutoInCart = KioskClientService?.Campaign?.EnableInCart ?? true;
            if (shouldShowAutoInCart && (PromotionService.Instance.NeedToShowFreeInCartMessage ||
                                         PromotionService.Instance.NeedToShowRentTwoInCartMessage))
            {
                // Cleared before the offer popup so that no item added from an earlier view is
                // still recorded while the offer is shown.
                BrowseState.ItemAddedFromView = null;
                ShowInCartOfferMessage();
                return;
            }

            // Blu-ray is checked before game, so when both dialogs are due this call shows only
            // the Blu-ray upsell.
            if (rentalShoppingCart != null && rentalShoppingCart.UpsellInfo.GetDialogNeedsToBeShown(TitleType.BluRay))
            {
                OrchestrationService.ViewShow("upsell_view", new ShowUpsellViewParameter
                {
                    TitleType = TitleType.BluRay
                });
                return;
            }

            if (rentalShoppingCart != null && rentalShoppingCart.UpsellInfo.GetDialogNeedsToBeShown(TitleType.Game))
            {
                OrchestrationService.ViewShow("upsell_view", new ShowUpsellViewParameter
                {
                    TitleType = TitleType.Game
                });
                return;
            }

            // Reached only when no warning, in-cart offer or upsell applies.
            OrchestrationService.ViewShow("shopping_cart_view");
        }

        /// <summary>
        /// The three callbacks passed below are, in order, timeout, decline ("no" button) and
        /// accept ("yes" button), as their analytics and log texts show. The cart captured here is
        /// shared by all three.
        /// </summary>
        public static void ShowInCartOfferMessage()
        {
            var rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;
            if (rentalShoppingCart != null)
            {
                // Set before the popup appears, so the cart records the offer as made whichever
                // button the customer picks or if the popup times out.
                rentalShoppingCart.InCartPromoOfferMade = true;
            }

            // On timeout a running free offer is applied and the promo code revalidated. A
            // rent-two offer is cancelled with one qualifying item and applied with more than one,
            // for example three. In any other case the offer is cancelled and checkout begins.
            MessagePopupViewController.ShowInCartOfferMessage(() =>
                {
                    if (PromotionService.Instance.IsFreeInCartOfferRunning)
                    {
                        PromotionService.Instance.SetFreeInCartPromo(rentalShoppingCart);
                        rentalShoppingCart?.ValidateAndUpdatePromoCode();
                        GetViewService()?.GoBackSafe("ShowInCartOfferMessage Timed out.", false);
                        return;
                    }

                    // ValidateRentTwoInCartPromo runs again in the next condition, so the
                    // qualifying count is taken once per check. Exactly one qualifying item
                    // cancels the offer instead of applying it.
                    if (PromotionService.Instance.IsRentTwoInCartOfferRunning &&
                        PromotionService.Instance?.ValidateRentTwoInCartPromo()?.QualifyingItems?.Count() == 1)
                    {
                        rentalShoppingCart.InCartPromoOfferCancel = true;
                        rentalShoppingCart.InCartTitleMarketing = false;
                        GetViewService()?.GoBackSafe("ShowInCartOfferMessage Timed out.", false);
                        return;
                    }

                    if (PromotionService.Instance.IsRentTwoInCartOfferRunning &&
                        PromotionService.Instance?.ValidateRentTwoInCartPromo()?.QualifyingItems?.Count() > 1)
                    {
                        rentalShoppingCart.InCartPromoOfferCancel = false;
                        PromotionService.Instance.SetRentTwoInCartPromo(rentalShoppingCart);
                        GetViewService()?.GoBackSafe("ShowInCartOfferMessage Timed out.", false);
                        return;
                    }

                    // Only this fallthrough passes true to GoBackSafe, and only it continues into
                    // checkout after clearing the offer flags.
                    GetViewService()?.GoBackSafe("ShowInCartOfferMessage Timed out.", true);
                    rentalShoppingCart.InCartPromoOfferCancel = true;
                    rentalShoppingCart.InCartTitleMarketing = false;

                    CheckoutFunctions.BeginCheckout();
                }, () =>
                {
                    // A free-in-cart offer gets no special case on decline. Only a rent-two offer
                    // with a single qualifying item returns to the cart without checkout; every
                    // other decline cancels the offer and begins checkout.
                    AnalyticsService?.AddButtonPressEvent("ShoppingCartViewFunctionsInCartPromoDecline");

                    if (PromotionService.Instance.IsRentTwoInCartOfferRunning &&
                        PromotionService.Instance?.ValidateRentTwoInCartPromo()?.QualifyingItems?.Count() == 1)
                    {
                        rentalShoppingCart.InCartPromoOfferCancel = true;
                        rentalShoppingCart.InCartTitleMarketing = false;
                        GetViewService()?.GoBackSafe("in_cart_offer_message_view:no_button", false);
                        return;
                    }

                    GetViewService()?.GoBackSafe("in_cart_offer_message_view:no_button.", true);
                    rentalShoppingCart.InCartPromoOfferCancel = true;
                    rentalShoppingCart.InCartTitleMarketing = false;

                    CheckoutFunctions.BeginCheckout();
                }, () =>
                {
                    // Accept applies the free offer, or the rent-two offer when more than one item
                    // qualifies. Otherwise it falls through to the action rule, applies a
                    // promotion to the cart and sends the customer to browse.
                    AnalyticsService?.AddButtonPressEvent("ShoppingCartViewFunctionsInCartPromoAccept");
                    if (PromotionService.Instance.IsFreeInCartOfferRunning)
                    {
                        PromotionService.Instance.SetFreeInCartPromo(rentalShoppingCart);
                        rentalShoppingCart?.ValidateAndUpdatePromoCode();
                        GetViewService()?.GoBackSafe("ShowInCartOfferMessage yes button.", false);
                        return;
                    }

                    if (PromotionService.Instance.IsRentTwoInCartOfferRunning &&
                        PromotionService.Instance?.ValidateRentTwoInCartPromo()?.QualifyingItems?.Count() > 1)
                    {
                        rentalShoppingCart.InCartPromoOfferCancel = false;
                        PromotionService.Instance.SetRentTwoInCartPromo(rentalShoppingCart);
                        GetViewService()?.GoBackSafe("ShowInCartOfferMessage yes button.", false);
                        return;
                    }

                    // May be null, in which case browse state is left as it is and only the
                    // promotion below is applied.
                    var inCartPromoActionRule = PromotionService.Instance.GetInCartPromoActionRule();
                    if (inCartPromoActionRule != null)
                    {
                        if (inCartPromoActionRule.OfferAction ==
                                Constants.OfferActionBrowseFilter ||
                            inCartPromoActionRule.OfferAction ==
                                Constants.OfferActionTitleMarketing)
                        {
                            // Browse filters are reset so that the browse view lists only the
                            // rule's title family and title type, unsorted, from page 1.
                            BrowseState.TitleFamily = inCartPromoActionRule.TitleFamily;
                            BrowseState.Genre = null;
                            BrowseState.Rating = null;
                            BrowseState.Sort = null;
                            BrowseState.BrowseSelectedSort = Model.Session.BrowseSelectedSort.NotSorted;

                            BrowseState.PageNumber = 1;
                            BrowseState.TitleType = inCartPromoActionRule.TitleType;
                            BrowseState.BrowseMode = BrowseViewFilter.None;
                            BrowseState.BrowsePriceRangeFilter = null;
                            BrowseState.BrowseStudio = null;
                            if (inCartPromoActionRule.OfferAction ==
                                Constants.OfferActionTitleMarketing)
                            {
                                // Turning this on makes RemoveItemFromShoppingCart revalidate the
                                // in-cart promotion on a copy of the cart before any title is
                                // removed.
                                rentalShoppingCart.InCartTitleMarketing = true;
                            }
                        }
                    }

                    // First-night-free takes precedence; otherwise the cart gets a fixed in-cart
                    // price of decimal.Zero.
                    if (PromotionService.Instance.IsFirstNightFreeItemInCartOfferRunning)
                    {
                        PromotionService.Instance.SetPromoToFirstNightFreeItemInCart(rentalShoppingCart);
                    }
                    else
                    {
                        PromotionService.Instance.SetPromoToFixedPriceInCart(rentalShoppingCart, decimal.Zero);
                    }

                    // Unwinds to the browse view instead of going back a single step, so the
                    // customer keeps shopping under the filters set above.
                    GetViewService()?.UnwindTo("browse_view", true, "in-cart-offer-message-view:yes_button");
                });
        }

        /// <summary>
        /// Read from the session singleton on every access, so it always reflects the current
        /// session.
        /// </summary>
        private static IBrowseState BrowseState => Session.Session.Instance.BrowseState;

        /// <summary>
        /// The display model's Data is tried as a title item first and then as a subscription item.
        /// If neither cast succeeds or there is no current cart, nothing happens.
        /// </summary>
        public static void RemoveItemFromShoppingCart(DisplayProductModel displayProductModel, object parameter)
        {
            var rentalShoppingCartTitleItem =
                displayProductModel?.Data as IRentalShoppingCartTitleItem;
            var rentalShoppingCartSubscriptionItem =
                displayProductModel?.Data as IRentalShoppingCartSubscriptionItem;
            var rentalShoppingCart = RentalShoppingCartService?.CurrentRentalShoppingCart;

            if (rentalShoppingCart != null && rentalShoppingCartTitleItem != null)
            {
                // Matched by ProductId, taking the first line found; if no line matches, the title
                // branch ends up removing nothing.
                var deleteRentalShoppingCartItem =
                    rentalShoppingCart.TitleItems.FirstOrDefault(
                        x => x.ProductId == rentalShoppingCartTitleItem.ProductId);

                var removeItem = true;
                // Only carts in title-marketing mode need the check, because removing a title
                // there can break the promotion that mode depends on.
                if (rentalShoppingCart.InCartTitleMarketing)
                {
                    LogHelper.Instance.Log("Creating temp RentalShoppingCart to retest in cart offer conditions");

                    // If no matching line was found, the copy excludes nothing and the validation
                    // tests the whole cart.
                    var tempClonedRentalShoppingCart = CloneRentalShoppingCart(rentalShoppingCart, deleteRentalShoppingCartItem);
                    var isValidCartWithRemovalOfItem =
                        PromotionService.Instance.ValidateRegularInCartPromo(tempClonedRentalShoppingCart)
                            .IsCartValid;
                    if (tempClonedRentalShoppingCart != null)
                    {
                        // The temporary cart is removed from the service once validated, so it
                        // does not stay registered alongside the real cart.
                        RentalShoppingCartService.RemoveRentalShoppingCart(tempClonedRentalShoppingCart.ShoppingSessionId);
                    }

                    // removeItem is cleared so the direct removal below is skipped. Removal
                    // happens instead in the timeout and continue callbacks, which also strip the
                    // promotion with ClearInCart; back leaves the cart unchanged.
                    if (!isValidCartWithRemovalOfItem)
                    {
                        removeItem = false;
                        MessagePopupViewController.ShowInCartCancelWarning(() =>
                            {
                                LogHelper.Instance.Log(
                                    "Title marketing remove item warning popup timed out");
                                RemoveItemFromShoppingCart(rentalShoppingCart,
                                    deleteRentalShoppingCartItem);
                                ClearInCart(rentalShoppingCart);
                                GetViewService()
                                    ?.UnwindToSafe("shopping_cart_view", true,
                                        "ShowInCartCancelWarning Timed out.");
                                return;
                            }, () =>
                            {
                                LogHelper.Instance.Log("User cancelled remove item with back");
                                AnalyticsService
                                    ?.AddButtonPressEvent(
                                        "ShoppingCartViewFunctionsInCartRemoveItemCancel");
                                GetViewService()
                                    ?.UnwindToSafe("shopping_cart_view", true,
                                        "ShowInCartCancelWarning go back.");
                                return;
                            }, () =>
                            {
                                LogHelper.Instance.Log(
                                    "User confirmed remove item warning popup with continue");
                                AnalyticsService?.AddButtonPressEvent(
                                    "ShoppingCartViewFunctionsInCartRemoveItemConfirm");
                                RemoveItemFromShoppingCart(rentalShoppingCart,
                                    deleteRentalShoppingCartItem);
                                ClearInCart(rentalShoppingCart);
                                GetViewService()
                                    ?.UnwindToSafe("shopping_cart_view", true,
                                        "ShowInCartCancelWarning continue.");
                                return;
                            });
                    }
                }

                // Reached when the cart is not in title-marketing mode, or when removing the item
                // still leaves the promotion valid. Show() redraws the current view after removal.
                if (removeItem && deleteRentalShoppingCartItem != null)
                {
                    RemoveItemFromShoppingCart(rentalShoppingCart, deleteRentalShoppingCartItem);
                    GetViewService()?.Show();
                }
            }
            else if (rentalShoppingCart != null && rentalShoppingCartSubscriptionItem != null)
            {
                // Subscription lines are matched by CompareTo on SubscriptionProduct returning 0,
                // not by reference.
                var deleteRentalShoppingCartItem =
                    rentalShoppingCart.SubscriptionItems.FirstOrDefault(
                        x => x.SubscriptionProduct.CompareTo(
                                 rentalShoppingCartSubscriptionItem.SubscriptionProduct) ==
                             0);

                // If no line matches, nothing is removed and the view is not refreshed.
                if (deleteRentalShoppingCartItem != null)
                {
                    RemoveItemFromShoppingCart(rentalShoppingCart, deleteRentalShoppingCartItem);
                    GetViewService()?.Show();
                }
            }
        }

        /// <summary>
        /// Builds a new cart under a fresh Guid session id and adds a fresh line for each product
        /// id. The filter drops every line sharing the excluded product id, not just one. Each
        /// copied line gets quantity 1 and Available status, with the source type and action copied
        /// over. Products that cannot be recreated are logged and left out, so the copy can hold
        /// fewer lines than the original.
        /// </summary>
        private static IRentalShoppingCart CloneRentalShoppingCart(IRentalShoppingCart rentalShoppingCartToClone, IRentalShoppingCartTitleItem excludeRentalShoppingCartItem)
        {
            var clonedRentalShoppingCart = RentalShoppingCartService.CreateNew(Guid.NewGuid());
            foreach (var rentalShoppingCartTitleItem in from x in rentalShoppingCartToClone.TitleItems
                where excludeRentalShoppingCartItem == null ||
                      (x.ProductId != excludeRentalShoppingCartItem?.ProductId)
                select x)
            {
                var rentalShoppingCartItem =
                    RentalShoppingCartService.CreateRentalShoppingCartItemFromProductId(
                        rentalShoppingCartTitleItem.ProductId);
                if (rentalShoppingCartItem != null)
                {
                    rentalShoppingCartItem.SourceType = rentalShoppingCartTitleItem.SourceType;
                    rentalShoppingCartItem.Action =
                        rentalShoppingCartTitleItem.Action;
                    if (rentalShoppingCartItem.SourceType == Brarito.KioskEngine.ComponentModel.ItemSourceType.OnHand)
                    {
                        // The barcode is copied only for on-hand items.
                        rentalShoppingCartItem.Barcode = rentalShoppingCartTitleItem.Barcode;
                    }

                    rentalShoppingCartItem.Quantity = 1;
                    rentalShoppingCartItem.Status =
                        Brarito.KioskEngine.ComponentModel.LineItemStatus.Available;
                    clonedRentalShoppingCart.AddItem(rentalShoppingCartItem);
                    continue;
                }

                LogHelper.Instance.Log(
                    "Error in RentalShoppingCartFunctions.AddItem. Unable to find product with id {0}",
                    rentalShoppingCartTitleItem.ProductId);
            }

            return clonedRentalShoppingCart;
        }

        /// <summary>
        /// Drops the promo code and sets the flags so the offer counts as made and cancelled, with
        /// title marketing off.
        /// </summary>
        private static void ClearInCart(IRentalShoppingCart rentalShoppingCart)
        {
            rentalShoppingCart.ClearPromoCode();
            rentalShoppingCart.InCartPromoOfferMade = true;
            rentalShoppingCart.InCartPromoOfferCancel = true;
            rentalShoppingCart.InCartTitleMarketing = false;
        }

        /// <summary>
        /// Records a removal analytics event with the item's product data, then passes the item to
        /// BrowseFunctions.PromptToRemoveItem with true.
        /// </summary>
        private static void RemoveItemFromShoppingCart(IRentalShoppingCart rentalShoppingCart, IBaseRentalShoppingCartItem deleteRentalShoppingCartItem)
        {
            AnalyticsService?.AddButtonPressEvent("ShoppingCartViewFunctionsRemoveItem")
                ?.AddData(ProductData.ToProductData(deleteRentalShoppingCartItem));

            BrowseFunctions.PromptToRemoveItem(deleteRentalShoppingCartItem, true);
        }

        /// <summary>
        /// These service properties query the service locator on every access; nothing is cached
        /// here.
        /// </summary>
        private static IRentalShoppingCartService RentalShoppingCartService =>
            ServiceLocator.Instance
                .GetService<IRentalShoppingCartService>();
        private static IViewService GetViewService() =>
            ServiceLocator.Instance
                .GetService<IViewService>();
        private static IAnalyticsService AnalyticsService => ServiceLocator.Instance
            .GetService<IAnalyticsService>();
        private static IKioskClientService KioskClientService => ServiceLocator.Instance
            .GetService<IKioskClientService>();
    }
}
