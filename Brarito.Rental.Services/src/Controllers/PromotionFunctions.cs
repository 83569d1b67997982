/*
 * Validates a promo code entered at the kiosk, applies the result to the current rental shopping
 * cart as a promotion, and picks the popup the user sees. ValidatePromoCode shows a waiting
 * message, sends the code to PromotionService for server validation, and hands the result to
 * ProcessPromoCodeValidationResult, which posts its work to the captured synchronization context.
 * On success it builds an IPromotion, applies it through SetAndValidateAndUpdatePromotion, and
 * chooses a warning or none from the cart's validation info. On failure it clears the
 * personalization selection and chooses an error popup from the response text. Every branch either
 * invokes doneCallback or afterErrorMessageCallback directly or hands it to the popup it shows.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Promotion;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Stateless holder of static helpers; all shared state lives in PromotionService, the service
    /// locator's cart and analytics services, and the session.
    /// </summary>
    public class PromotionFunctions {

        /// <summary>
        /// doneCallback is used when validation succeeded. afterErrorMessageCallback is used when
        /// the result is a failure, including a success the handler turns into a failure.
        /// </summary>
        public static void ValidatePromoCode(String promoCode, Action<IPromoCodeValidationResult> doneCallback, Action<IPromoCodeValidationResult> afterErrorMessageCallback) {
            // The waiting message is shown before the server call, so it is on screen while
            // validation runs. It disables the idle timer on enter, so the kiosk does not time out
            // during a slow server response.
            OrchestrationService.ViewShow("general_message_view", new GeneralMessageViewModel
            {
                DisableIdleTimerOnEnter = true,
                EnableIdleTimerOnLeave = true,
                MessageText = UI.Properties.Resources.promo_code_validating_message
            });

            // A code equal to the one already held as the in-cart promo code is sent to the server
            // as null instead of as its text.
            if (promoCode == PromotionService.Instance?.GetInCartPromoCode()) {
                LogHelper.Instance.Log("User manualy entered the InCartPromoCode - clearing!");
                promoCode = null;
            }
            // The null-conditional means that when PromotionService.Instance is null no validation
            // is started, and neither callback is ever invoked.
            PromotionService.Instance?.ValidatePromoCodeOnServer(promoCode, resultSyn =>
            {
                ProcessPromoCodeValidationResult(resultSyn, doneCallback, afterErrorMessageCallback);
            });
        }

        /// <summary>
        /// Runs the whole decision on the synchronization context that is current on the thread
        /// invoking the server callback. TaskScheduler.FromCurrentSynchronizationContext throws
        /// InvalidOperationException if that thread has no context. The success block runs first
        /// and may set Success to false, so the failure block below it can run in the same pass.
        /// </summary>
        private static void ProcessPromoCodeValidationResult(IPromoCodeValidationResult promoCodeValidationResult, Action<IPromoCodeValidationResult> doneCallback, Action<IPromoCodeValidationResult> afterErrorMessageCallback) {
            Task.Factory.StartNew(delegate
            {
                // Both wrappers capture the same result object, so a change made to Success or
                // Response before they run is what the callbacks receive.
                Action doneAction = delegate
                {
                    doneCallback(promoCodeValidationResult);
                };
                Action doneErrorAction = delegate
                {
                    afterErrorMessageCallback(promoCodeValidationResult);
                };
                if (promoCodeValidationResult.Success)
                {
                    // Fetched once here and used by the ActionCode branches below to inspect the
                    // items in the cart.
                    IRentalShoppingCartService shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                    // The promotion is built and applied to the cart before any branch is chosen.
                    // Every branch below therefore sees a cart that already carries it, and the
                    // validation info describes that cart.
                    IPromotion newPromotion = CreatePromotionFromPromoCodeValidationResult(promoCodeValidationResult);
                    IPromoCodeValidationInfo validationInfo = SetAndValidateAndUpdatePromotion(newPromotion);
                    // The else-if chain stops at the first match, so its order matters. This case
                    // catches a multi-night-pricing code on a cart that fails for some other
                    // reason. It makes no callback here; flipping Success sends the result into
                    // the failure block, which shows the game-required popup and calls
                    // afterErrorMessageCallback.
                    if (
                            promoCodeValidationResult.IntentCode == PromotionIntentCode.MultiNightPricing
                            &&
                            !validationInfo.IsCartValid
                            &&
                            !validationInfo.IsCartInvalidBecauseOfMultiNightPricing
                    ) {
                        // Optimize UX, if the code was specifically for a game and we aren't holding a game, we should respond with a GameRequired response instead of ValidationFailure
                        promoCodeValidationResult.Success = false;
                        promoCodeValidationResult.Response = "GameRequired";
                    }
                    else if (
                            !validationInfo.IsCartValid
                            &&
                            (validationInfo.IsCartInvalidBecauseOfFlashDeal || validationInfo.IsCartInvalidBecauseOfMultiNightPricing)
                    ) {
                        // Flash-deal and multi-night-pricing failures show the title and message
                        // supplied by the cart validation, not fixed resource text. The entered
                        // promotion has already been set on the cart.
                        MessagePopupViewController.ShowPromoCodeInvalidForCartItemsWarning(
                            doneAction,
                            doneAction,
                            validationInfo.Title,
                            validationInfo.Message
                        );
                    }
                    else if (
                        !validationInfo.IsCartValid &&
                        validationInfo.IsCartInvalidBecauseOfDiscountRestriction &&
                        !newPromotion.AllowFullDiscount &&
                        newPromotion.DefaultPromo != null
                    ) {
                        // This branch is reached only when the promotion does not allow a full
                        // discount and carries a default promo. The default promo is tried as a
                        // fallback.
                        IPromotion defaultPromotion = CreatePromotionFromDefaultPromo(newPromotion.DefaultPromo);
                        if (defaultPromotion != null)
                        {
                            // Applying the default promotion replaces the entered one on the cart,
                            // so the cart now reflects the fallback.
                            IPromoCodeValidationInfo defaultPromotionValidationInfo = SetAndValidateAndUpdatePromotion(defaultPromotion);
                            if (defaultPromotionValidationInfo.IsCartValid)
                            {
                                // Percent promos use P0, which multiplies by 100 and rounds to a
                                // whole percent: 0.25 renders as 25% (spacing is
                                // culture-dependent). Other intents show Price in currency format,
                                // e.g. 1.5 as $1.50 under en-US.
                                string amount = (defaultPromotion.Intent == PromotionIntentCode.Percent) ? string.Format("{0:P0}", defaultPromotion.Percent) : string.Format("{0:C}", defaultPromotion.Price);
                                MessagePopupViewController.ShowPromoCodeDiscountRestrictionWarning(
                                    string.Format(UI.Properties.Resources.promo_code_discount_restriction_warning_title, amount),
                                    string.Format(UI.Properties.Resources.apply_promo_amount_off_button, amount),
                                    new Action(() => {
                                        // Two of the three popup actions put the entered promotion
                                        // back on the cart before finishing. The third finishes
                                        // with the default promotion still applied.
                                        SetAndValidateAndUpdatePromotion(newPromotion);
                                        doneAction();
                                    }),
                                    new Action(() => {
                                        SetAndValidateAndUpdatePromotion(newPromotion);
                                        doneAction();
                                    }),
                                    new Action(() => {
                                        doneAction();
                                    })
                                );
                                // The discount-restriction view event is recorded only on this
                                // path, where the fallback was valid and the warning was shown.
                                // The null-conditional skips it when no analytics service is
                                // registered.
                                ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddViewEvent(
                                    new DiscountRestrictionEvent(newPromotion.Name, defaultPromotion.Name)
                                );
                            }
                            else
                            {
                                // The fallback failed too, so the entered promotion is applied
                                // again before the generic invalid-cart warning. This keeps the
                                // cart from being left with the fallback.
                                SetAndValidateAndUpdatePromotion(newPromotion);
                                MessagePopupViewController.ShowPromoCodeInvalidForCartItemsWarning(
                                    doneAction,
                                    doneAction,
                                    UI.Properties.Resources.promo_code_error_invalid_cart_items_title,
                                    UI.Properties.Resources.promo_code_error_invalid_cart_items_message
                                );
                            }
                        }
                        else
                        {
                            // No usable default promo could be built, so nothing else was applied.
                            // The cart keeps the entered promotion and no warning is shown.
                            doneAction();
                        }
                    }
                    else if ( newPromotion.Intent == PromotionIntentCode.FreeRentalRxGx )
                    {
                        if (!validationInfo.IsCartValid)
                        {
                            // The validation title and message are joined with two newlines into
                            // one body string.
                            MessagePopupViewController.ShowRxGxPromoCodeInvalidWarning(
                                doneAction,
                                doneAction,
                                string.Format("{0}{1}{2}{3}", validationInfo.Title, Environment.NewLine, Environment.NewLine, validationInfo.Message)
                            );
                        }
                        else
                        {
                            doneAction();
                        }
                    }
                    else if (
                        newPromotion.Intent == PromotionIntentCode.FirstNightFreeItem && (newPromotion.CampaignTitles?.Titles?.Count ?? 0) <= 0
                    ) {
                        if (!validationInfo.IsCartValid)
                        {
                            // ProductTypeId takes precedence over FormatIds when both are present.
                            // With neither, the generic title-level warning is used.
                            if (newPromotion.ProductTypeId != null)
                            {
                                var productTypeMessage = GetFirstNightFreePromoCodeInvalidWarningMessage(newPromotion.ProductTypeId);
                                MessagePopupViewController.ShowFirstNightFreePromoCodeInvalidWarning(
                                    doneAction,
                                    doneAction,
                                    productTypeMessage
                                );
                            }
                            else if ((newPromotion.FormatIds?.Count ?? 0) > 0)
                            {
                                var productTypeMessage = GetFirstNightFreePromoCodeInvalidWarningMessage(newPromotion.FormatIds);
                                MessagePopupViewController.ShowFirstNightFreePromoCodeInvalidWarning(
                                    doneAction,
                                    doneAction,
                                    productTypeMessage
                                );
                            } 
                            else
                            {
                                MessagePopupViewController.ShowTitleLevelPromoCodeInvalidWarning(
                                    doneAction, doneAction
                                );
                            }
                        }
                        else
                        {
                            doneAction();
                        }

                    }
                    else if (
                        newPromotion.CampaignTitles?.Titles?.Count > 0
                    ) {
                        if (!validationInfo.IsCartValid)
                        {
                            MessagePopupViewController.ShowTitleLevelPromoCodeInvalidWarning(
                                doneAction,
                                doneAction
                            );
                        }
                        else
                        {
                            doneAction();
                        }

                    }
                    else if ( 
                        newPromotion.ActionCode == PromotionActionCode.Default && 
                        shoppingCartService.CurrentRentalShoppingCart.HasItemAction(RentalShoppingCartItemAction.Buy) 
                    ) {
                        if (!validationInfo.IsCartValid)
                        {
                            MessagePopupViewController.ShowPromoCodeIneligibleCartPurchaseWarning(doneAction, doneAction);
                        }
                        else
                        {
                            doneAction();
                        }
                    }
                    else if (
                        newPromotion.ActionCode == PromotionActionCode.Loyalty && 
                        shoppingCartService.CurrentRentalShoppingCart.HasItemAction(RentalShoppingCartItemAction.Rent)
                    ) {
                        if (!validationInfo.IsCartValid)
                        {
                            MessagePopupViewController.ShowPromoCodeIneligibleCartRentalWarning(doneAction, doneAction);
                        }
                        else
                        {
                            doneAction();
                        }
                    }
                    else if (!validationInfo.IsCartValid)
                    {
                        // Fallback for any other invalid cart that no earlier branch claimed.
                        MessagePopupViewController.ShowPromoCodeIneligibleCartWarning(doneAction, doneAction);
                    }
                    else
                    {
                        doneAction();
                    }
                }
                // This block also runs for results the success block set to failure, not only for
                // results that came back failed from the server.
                if (!promoCodeValidationResult.Success)
                {
                    // The personalization service's selected promo is cleared on every failure. If
                    // the service is not registered, the call is skipped.
                    ServiceLocator.Instance.GetService<IPersonalizationService>()?.ClearSelectedPromo();    
                    // Response is matched against enum names via ToString() and against literal
                    // strings. Anything unmatched, including null, falls to the generic not-valid
                    // warning.
                    if (promoCodeValidationResult.Response == PromotionValidationResponse.AlreadyUsed.ToString())
                    {
                        MessagePopupViewController.ShowPromoCodeAlreadyUsedWarning(doneErrorAction, doneErrorAction);
                    }
                    else if (promoCodeValidationResult.Response == PromotionValidationResponse.OutOfMarket.ToString())
                    {
                        MessagePopupViewController.ShowPromoCodeNotValidAtThisLocationWarning(doneErrorAction, doneErrorAction);
                    }
                    else if (promoCodeValidationResult.Response == PromotionValidationResponse.OnDemand.ToString())
                    {
                        MessagePopupViewController.ShowPromoCodeForOnDemandWarning(doneErrorAction, doneErrorAction);
                    }
                    else if (promoCodeValidationResult.Response == PromotionValidationResponse.Error.ToString() || promoCodeValidationResult.Response == "Server Busy" || promoCodeValidationResult.Response == "Communications Failure")
                    {
                        MessagePopupViewController.ShowPromoCodeValidationFailureWarning(doneErrorAction, doneErrorAction);
                    }
                    else if (promoCodeValidationResult.Response == "GameRequired")
                    {
                        MessagePopupViewController.ShowPromoCodeGameRequiredWarning(doneErrorAction, doneErrorAction);
                    }
                    else
                    {
                        MessagePopupViewController.ShowPromoCodeNotValidWarning(doneErrorAction, doneErrorAction);
                    }
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Amount feeds both Price and OriginalPrice for every intent. Percent and OriginalPercent
        /// get the same amount only for Percent intent and are otherwise 0. A missing
        /// AllowFullDiscount is treated as true.
        /// </summary>
        private static IPromotion CreatePromotionFromPromoCodeValidationResult(IPromoCodeValidationResult promoCodeValidationResult)
        {
            decimal amount = promoCodeValidationResult.Amount;
            decimal percent = (promoCodeValidationResult.IntentCode == PromotionIntentCode.Percent) ? amount : 0.0m;
            IPromotion newPromotion = new Promotion.Promotion
            {
                Name = promoCodeValidationResult.PromoCode,
                OriginalPrice = amount,
                Price = amount,
                Quantity = 1,
                Intent = promoCodeValidationResult.IntentCode,
                OriginalPercent = percent,
                Percent = percent,
                RentQuantity = (byte)promoCodeValidationResult.RentQuantity,
                RentFormat = promoCodeValidationResult.RentFormat,
                GetQuantity = (byte)promoCodeValidationResult.GetQuantity,
                GetFormat = promoCodeValidationResult.GetFormat,
                CampaignTitles = promoCodeValidationResult.CampaignTitles,
                ProductTypeId = promoCodeValidationResult.ProductTypeId,
                FormatIds = promoCodeValidationResult.FormatIds,
                ActionCode = promoCodeValidationResult.ActionCode,
                AllowFullDiscount = promoCodeValidationResult.AllowFullDiscount ?? true
            };
            if (promoCodeValidationResult.DefaultPromo != null)
            {
                // DefaultPromo is copied into a new instance rather than reused from the
                // validation result.
                newPromotion.DefaultPromo = new DefaultPromo
                {
                    PromoCode = promoCodeValidationResult.DefaultPromo.PromoCode,
                    PromotionIntentCode = promoCodeValidationResult.DefaultPromo.PromotionIntentCode,
                    Amount = promoCodeValidationResult.DefaultPromo.Amount
                };
            }
            // The campaign id comes from the first stored promo code whose text equals the code,
            // using a case-sensitive ordinal comparison. If there is no match, or the session
            // chain is null, CampaignId keeps its default.
            IStoredPromoCode matchingCampaign = Session.Session.Instance?.PersonalizationSession?.StoredPromoCodes?.FirstOrDefault(x => x.PromoCode == promoCodeValidationResult.PromoCode);
            if (matchingCampaign != null) {
                newPromotion.CampaignId = matchingCampaign.CampaignId;
            }
            return newPromotion;
        }

        /// <summary>
        /// Builds a promotion from a raw kiosk client service response. It returns null when the
        /// code is empty, the response is null, or the intent string does not parse.
        /// </summary>
        public static IPromotion CreatePromotionFromPromotionCodeValidationResponse(string promoCode, Model.KioskClientService.Promotion.PromotionCodeValidationResponse promotionCodeValidationResponse)
        {
            PromotionIntentCode intentCode;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, so "Percent"
            // parses but "percent" does not.
            if (
                !string.IsNullOrEmpty(promoCode) &&
                promotionCodeValidationResponse != null &&
                Enum.TryParse<PromotionIntentCode>(promotionCodeValidationResponse.PromotionIntentCode, out intentCode)
            ) {
                decimal amount = promotionCodeValidationResponse.Amount;
                decimal percent = (intentCode == PromotionIntentCode.Percent) ? amount : 0.0m;
                Promotion.Promotion promotion = new Promotion.Promotion
                {
                    Name = promoCode,
                    OriginalPrice = amount,
                    Price = amount,
                    Quantity = 1,
                    Intent = intentCode,
                    OriginalPercent = percent,
                    Percent = percent,
                    RentQuantity = promotionCodeValidationResponse.RentQty ?? 0,
                    RentFormat = (Enum.TryParse<PromotionRentFormat>(promotionCodeValidationResponse.RentFormat, out PromotionRentFormat rentFormat) ? rentFormat : ((PromotionRentFormat?)null)),
                    GetQuantity = promotionCodeValidationResponse.GetQty ?? 0,
                    GetFormat = (Enum.TryParse<PromotionGetFormat>(promotionCodeValidationResponse.GetFormat, out PromotionGetFormat getFormat) ? getFormat : ((PromotionGetFormat?)null)),
                    CampaignTitles = promotionCodeValidationResponse.CampaignTitles == null ? null : new Promotion.CampaignTitles
                    {
                        Include = promotionCodeValidationResponse.CampaignTitles.Include,
                        Titles = promotionCodeValidationResponse.CampaignTitles.Titles
                    },
                    ProductTypeId = promotionCodeValidationResponse.ProductTypeId,
                    FormatIds = promotionCodeValidationResponse.FormatIds,
                    ActionCode = (Enum.TryParse<PromotionActionCode>(promotionCodeValidationResponse.ActionType, out PromotionActionCode actionCode) ? actionCode : PromotionActionCode.Default),
                    AllowFullDiscount = promotionCodeValidationResponse.AllowFullDiscount ?? true,
                    DefaultPromo = promotionCodeValidationResponse.DefaultPromo == null ? null : new Promotion.DefaultPromo
                    {
                        PromoCode = promotionCodeValidationResponse.DefaultPromo.PromoCode,
                        PromotionIntentCode = promotionCodeValidationResponse.DefaultPromo.PromotionIntentCode,
                        Amount = promotionCodeValidationResponse.DefaultPromo.Amount
                    },
                    CampaignId = 0
                };
                return promotion;
            }
            return null;
        }

        /// <summary>
        /// Only FixedPrice and Percent default promos are turned into promotions. Any other intent,
        /// a missing code or amount, or an unparsable intent yields null, which the caller treats
        /// as no fallback.
        /// </summary>
        private static IPromotion CreatePromotionFromDefaultPromo(IDefaultPromo defaultPromo)
        {
            if (
                defaultPromo != null &&
                !string.IsNullOrEmpty(defaultPromo.PromoCode) &&
                !string.IsNullOrEmpty(defaultPromo.PromotionIntentCode) &&
                defaultPromo.Amount != null &&
                Enum.TryParse<PromotionIntentCode>(defaultPromo.PromotionIntentCode, out PromotionIntentCode intentCode) &&
                (intentCode == PromotionIntentCode.FixedPrice || intentCode == PromotionIntentCode.Percent)
            ) {
                // Amount is nullable, and its Value is converted to decimal. The null check above
                // guarantees Value is present.
                decimal amount = (decimal)defaultPromo.Amount.Value;
                decimal percent = (intentCode == PromotionIntentCode.Percent) ? amount : 0.0m;
                IPromotion newPromotion = new Promotion.Promotion
                {
                    Name = defaultPromo.PromoCode,
                    OriginalPrice = amount,
                    Price = amount,
                    Quantity = 1,
                    Intent = intentCode,
                    OriginalPercent = percent,
                    Percent = percent,
                    RentQuantity = 0,
                    RentFormat = null,
                    GetQuantity = 0,
                    GetFormat = null,
                    CampaignTitles = null,
                    ProductTypeId = null,
                    FormatIds = null,
                    ActionCode = PromotionActionCode.Default,
                    AllowFullDiscount = false,
                    DefaultPromo = null,
                    CampaignId = 0
                };
                return newPromotion;
            }
            return null;
        }

        /// <summary>
        /// The promotion is set first so that ValidateAndUpdatePromoCode judges the cart with it.
        /// The service fee is recalculated and the loyalty points to be earned are cleared after
        /// validation, on the updated cart. Every call changes the current cart, so calling it
        /// again with another promotion replaces the previous one.
        /// </summary>
        private static IPromoCodeValidationInfo SetAndValidateAndUpdatePromotion(IPromotion promotion)
        {
            // When PromotionService.Instance is null the promotion is not set, but the cart is
            // still validated and updated.
            PromotionService.Instance?.SetPromotion(promotion);
            IRentalShoppingCartService shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            IPromoCodeValidationInfo validationInfo = shoppingCartService.CurrentRentalShoppingCart.ValidateAndUpdatePromoCode();
            shoppingCartService.CurrentRentalShoppingCart.UpdateServiceFee();
            shoppingCartService.CurrentRentalShoppingCart.ClearLoyaltyPointsToBeEarned();
            return validationInfo;
        }

        /// <summary>
        /// A null id gives an empty string. Id 1 selects the movie resource and id 2 the game
        /// resource. Any other value selects the generic item resource, which is then placed into
        /// the first-night-free message format.
        /// </summary>
        public static String GetFirstNightFreePromoCodeInvalidWarningMessage(int? productTypeId)
        {
            if (!productTypeId.HasValue)
            {
                return String.Empty;
            }
            String productType = String.Empty;
            if (productTypeId == 1)
            {
                productType = UI.Properties.Resources.promo_code_first_night_free_movie;
            }
            else if (productTypeId == 2)
            {
                productType = UI.Properties.Resources.promo_code_first_night_free_game;
            }
            else
            {
                productType = UI.Properties.Resources.promo_code_first_night_free_item;
            }
            return String.Format(UI.Properties.Resources.promo_code_first_night_free_message, productType);
        }

        /// <summary>
        /// Null or empty input gives an empty string. Each id is cast to TitleType and shown by its
        /// display description.
        /// </summary>
        public static String GetFirstNightFreePromoCodeInvalidWarningMessage(List <int> formatIds)
        {
            if (formatIds == null || formatIds.Count == 0)
            {
                return String.Empty;
            }
            String productType = String.Empty;
            if (formatIds.Count == 1)
            {
                productType = ((TitleType)formatIds[0]).GetDisplayDescription();
            } else if (formatIds.Count == 2)
            {
                // Two ids are joined with the "or" resource between them and no comma, e.g. "A or
                // B".
                productType = ((TitleType)formatIds[0]).GetDisplayDescription() + " " + UI.Properties.Resources.promo_code_first_night_free_or + " " + ((TitleType)formatIds[1]).GetDisplayDescription();
            } else
            {
                // For three or more ids, every entry but the last two gets ", ". The
                // second-to-last gets ", " plus the "or" resource, and the last gets nothing. For
                // ids A, B, C this traces to "A, " then "B, or " then "C", giving "A, B, or C".
                for (int index = 0; index < formatIds.Count; index++)
                {
                    if (index < formatIds.Count - 2)
                    {
                        productType += ((TitleType)formatIds[index]).GetDisplayDescription()+ ", ";
                    } else if (index < formatIds.Count - 1)
                    {
                        productType += ((TitleType)formatIds[index]).GetDisplayDescription() + ", " + UI.Properties.Resources.promo_code_first_night_free_or + " ";
                    } else
                    {
                        productType += ((TitleType)formatIds[index]).GetDisplayDescription();
                    }
                }
            }
            // The joined list fills the same message format used by the product-type overload, so
            // both warnings read alike.
            return String.Format(UI.Properties.Resources.promo_code_first_night_free_message, productType);
        }

    }
}
