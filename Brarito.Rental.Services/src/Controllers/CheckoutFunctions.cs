/*
 * Runs the kiosk checkout from the cart through authorization to vend or session end. Most steps
 * hand control to the next by passing callbacks to views or remote services. BeginCheckout
 * reserves barcodes and registers the swipe-view callbacks. A continue from the swipe view leads
 * to the gift-card authorize or to the zip code view and then the credit authorize, and
 * OnAuthorizeComplete passes the result to ProcessAuthorizeResult. Approval continues through the
 * subscription, multi-disc, email and sign-up steps to ContinueCheckoutFlow; a decline goes to the
 * error popups. The steps share state through Session.Instance (vend flag, user info, card-read
 * attempts) and the current cart fetched again from ServiceLocator at each step, and UI work is
 * queued on the view service's UI task scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DeviceService.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.KioskEngine.Environment;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Transaction;
using Brarito.Rental.Services;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Personalization;
using Brarito.Rental.Services.ViewDefinitions;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.Controllers
{
   using Session = Brarito.Rental.Services.Session.Session;

   /// <summary>
   /// Holds no fields of its own. Most members look up the current cart, sessions and services
   /// through ServiceLocator on every call, so they act on whatever cart is current at that moment,
   /// not on values passed down the chain.
   /// </summary>
   public class CheckoutFunctions
   {
      /// <summary>
      /// Does nothing when there is no current cart. Otherwise AssignBarcodesToVend decides the
      /// branch: a vendable cart goes on to the swipe flow and the check_out script, while a cart
      /// lacking barcodes is pruned and the customer is sent back with an inventory error.
      /// </summary>
      public static void BeginCheckout()
      {
         LogHelper.Instance.Log("BeginCheckout");

         var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
         var rentalShoppingCart = shoppingCartService.CurrentRentalShoppingCart;

         if (rentalShoppingCart != null)
         {
            // Because && binds tighter than ||, the test below passes either when barcodes came
            // back and every title item has one, or when the cart holds any subscription item,
            // whatever the barcodes. Example: one title with no barcode plus one subscription
            // still proceeds to checkout.
            var barcodeList = shoppingCartService?.AssignBarcodesToVend(rentalShoppingCart);

            //If there are barcodes to vend continue the checkout process, otherwise reset inventory and send back to the shopping cart view
            if (barcodeList != null && barcodeList.Count > 0 && rentalShoppingCart.TitleItems.All(i => !string.IsNullOrEmpty(i.Barcode)) || rentalShoppingCart.SubscriptionItems.Count > 0)
            {
               // If any of the promotion CartItemActions exist in the shopping cart then don't clear the Promocode when starting the check out process
               if (rentalShoppingCart.Promotion != null)
               {
                  // The loop does not break, so the flag only records whether at least one title
                  // item's Action equals the promotion's CartItemAction.
                  bool foundMatchingAction = false;
                  foreach (var item in rentalShoppingCart.TitleItems)
                  {
                     if (item.Action == rentalShoppingCart.Promotion.CartItemAction)
                     {
                        foundMatchingAction = true;
                     }
                  }

                  //Don't clear the PromoCode actions for rent 2 get 1 if the promocode action is rent2 in the shopping cart
                  if (!foundMatchingAction)
                  {
                     // Reached only when no title carries the promotion's action, so a promotion
                     // bound to an item action is kept only while a matching item is still in the
                     // cart.
                     rentalShoppingCart.ClearPromoCode();
                  }
               }

               // The shopping session is looked up by the cart's ShoppingSessionId as a string. A
               // missing service or an unknown id just skips the commit event; checkout still
               // continues.
               var shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetSession(rentalShoppingCart.ShoppingSessionId.ToString());

               if (shoppingSession != null)
               {
                  shoppingSession.AddEvent(ShoppingSessionEventType.ShoppingCartCommit, "User activated check out.");
               }

               // Registers the three callbacks before the check_out script runs. SwipeViewCancel
               // unwinds to the cart, SwipeViewContinue starts the offer and authorize path, and
               // SwipeViewCardReadImmediateAction can detour through a wallet login first.
               SwipeViewController.SetSwipeViewParameters2(SwipeViewCancel, SwipeViewContinue, SwipeViewType.Cart, SwipeViewCardReadImmediateAction);

               OrchestrationService.ExecuteScript("check_out");
            }
            else
            {
               // If all of the titleItems have a barcode, do not clear the Cart otherwise remove the titleItems without a barcode
               if (rentalShoppingCart.TitleItems.All(i => string.IsNullOrEmpty(i.Barcode)))
               {
                  // Every title lacks a barcode here, so the whole cart is emptied, subscription
                  // items included.
                  rentalShoppingCart.Clear();
               }
               else
               {
                  // Titles that did receive a barcode stay in the cart; only the ones without one
                  // are removed.
                  foreach (var item in rentalShoppingCart.TitleItems.Where(i => string.IsNullOrEmpty(i.Barcode)))
                  {
                     rentalShoppingCart.RemoveItem(item, false);
                  }
               }

               // Reset before the popup so the inventory message is shown in the current UI
               // language.
               OrchestrationService.SetCurrentUICulture();

               // The same action is wired to both popup buttons, so either dismissal goes back
               // with the reason no_barcodes_to_vend.
               Action goToRentalShoppingCartAction = () => OrchestrationService.ViewGoBackSafe("no_barcodes_to_vend", false);
               MessagePopupViewController.ShowInventoryError(goToRentalShoppingCartAction, goToRentalShoppingCartAction);
            }
         }
      }

      /// <summary>
      /// Applies the per-barcode vend outcome to the cart. It copies each parsable status onto its
      /// title, turns leftover Pending or TechnicalFallBack items into NotVended, and drops
      /// promotions whose conditions the vend no longer meets. It then reconciles when the shopping
      /// session waits for it and always ends the cart session. With no current cart, nothing
      /// happens, not even the session end.
      /// </summary>
      public static void RegularCheckoutPrepositionVendComplete(List<VendResult> vendResultList)
      {
         var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
         var rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;

         if (rentalShoppingCart != null)
         {
            // A result whose barcode matches no title item is logged and otherwise ignored. If two
            // items share a barcode, FirstOrDefault updates only the first one.
            foreach (var eachVendResult in vendResultList)
            {
               LogHelper.Instance.Log("Vend results barcode: " + eachVendResult.barcode +
                                      ", status: " + eachVendResult.status);

               var rentalShoppingCartTitleItem =
                  rentalShoppingCart.TitleItems.FirstOrDefault(x => x.Barcode == eachVendResult.barcode);

               if (rentalShoppingCartTitleItem != null)
               {
                  LineItemStatus convertedStatus;
                  // Enum.TryParse here is case-sensitive and also accepts numeric strings.
                  // "Successful" sets LineItemStatus.Successful, while "successful" fails, is
                  // logged, and leaves the item's current status in place for the sweep below.
                  if (Enum.TryParse(eachVendResult.status, out convertedStatus))
                  {
                     rentalShoppingCartTitleItem.Status = convertedStatus;
                  }
                  else
                  {
                     LogHelper.Instance.Log("Error in CheckoutFunctions.RegularCheckoutPrepositionVendComplete.  Unable to parse status value " +
                        eachVendResult.status);
                  }
               }
            }

            // Below is where item statuses are changed to final disposition when items are not vended.
            // These statuses end up being used to determine if the txn needs to be reconciled, and to
            // figure out if the txn is unknown because of a technical fallback.
            foreach (var cartItem in rentalShoppingCart.TitleItems)
            {
               // Other statuses, including Successful and any failure status parsed above, are
               // left as they are.
               if (cartItem.Status == LineItemStatus.Pending || cartItem.Status == LineItemStatus.TechnicalFallBack)
               {
                  cartItem.Status = LineItemStatus.NotVended;
               }

               LogHelper.Instance.Log(string.Format(
                  "Session update Line Item: {0} for {1} Price: {2} {3} - {4}", cartItem?.Barcode,
                  cartItem.Action, cartItem.Price, cartItem.TitleFamily, cartItem.TitleType));
            }

            // All is true on an empty TitleItems list and Any is false on one. A subscription-only
            // cart therefore counts as fully vended, keeping an InCart promotion, and as having no
            // game vended, dropping a GamesRequired promotion.
            bool allItemsVended = rentalShoppingCart.TitleItems.All(x => x.Status == LineItemStatus.Successful);
            bool atleastOneGameVended = rentalShoppingCart.TitleItems.Any(x => x.TitleFamily == TitleFamily.Game && x.Status == LineItemStatus.Successful);

            // Only the promotion whose Name equals PromotionService's in-cart promo code is
            // cleared on a partial vend; any other promotion survives this check.
            if (!allItemsVended)
            {
               //Clear InCart promocode if not all items were vended
               if (rentalShoppingCart.Promotion?.Name != null && rentalShoppingCart.Promotion.Name == PromotionService.Instance.GetInCartPromoCode())
               {
                  LogHelper.Instance.Log("Not all items vended, clearing InCart promotion");
                  rentalShoppingCart.ClearPromoCode();
               }
            }
            // Evaluated independently of the partial-vend check, so both conditions are tested in
            // the same pass. Only a promotion whose Intent is GamesRequired is cleared here.
            if (!atleastOneGameVended)
            {
               //Clear any promo code if no game is vended, games are required
               if (rentalShoppingCart.Promotion != null && rentalShoppingCart.Promotion.Intent == PromotionIntentCode.GamesRequired)
               {
                  LogHelper.Instance.Log("No game was vended, clearing GamesRequired promotion");
                  rentalShoppingCart.ClearPromoCode();
               }
            }

            // Reconcile is called only when the session status is WaitingReconcile. It runs before
            // EndShoppingCartSession and looks the cart up again itself.
            var shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetSession(rentalShoppingCart.ShoppingSessionId.ToString());
            if (shoppingSession != null)
            {
               if (shoppingSession.Status == ShoppingSessionStatus.WaitingReconcile)
               {
                  Reconcile();
               }
            }

            EndShoppingCartSession();
         }
      }


      /// <summary>
      /// Card-read hook for the swipe view. When wallet login is enabled, nobody is signed in and
      /// the read carries VAS data, it queues a login on the UI scheduler and returns without
      /// continuing. In every other case swipeContinueAction runs at once.
      /// </summary>
      private static void SwipeViewCardReadImmediateAction(CardReadRequestInfo request, CardReadCompleteDetails details, Action swipeContinueAction)
      {
         if (PerksPassEnabled && !PersonalizationFunctions.IsSignedIn)
         {
            // HasVas == true treats missing TrackData as false, so a read without track data falls
            // through to the plain continue.
            if (details.TrackData?.HasVas == true)
            {
               IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
               // The task is queued on the UI scheduler and not awaited, so the card-read callback
               // returns right away while login runs on the UI thread.
               var uiTask = System.Threading.Tasks.Task.Factory.StartNew(
                  () =>
                  {
                     if (details.Success)
                     {
                        // The continue action travels into AfterLoginAction, which decides whether
                        // the swipe flow resumes after the login.
                        PersonalizationFunctions.StartLoginProcess(null, null, null, null, details.VasData, details.TrackData.WalletType, (loginType, loginResult) => AfterLoginAction(loginType, loginResult, swipeContinueAction));
                     }
                     else
                     {
                        // A failed VAS read shows the login error with a null continue action, so
                        // checkout is not resumed from this branch.
                        PersonalizationFunctions.ShowPerksPassLoginError(new LoginResult { KioskLoginResponseError = KioskLoginResponseErrors.ContactlessSwipeCancelledOrFailed }, null, false);
                     }
                  },
                  CancellationToken.None,
                  TaskCreationOptions.None,
                  viewService.UITaskScheduler);
               return;
            }
         }

         swipeContinueAction?.Invoke();
      }

      /// <summary>
      /// Runs when the shopping session is WaitingReconcile at vend completion. It copies the
      /// session user's email onto the session cart when known, revalidates the promotion, then
      /// sends the reconcile request with the profile number and no callback.
      /// </summary>
      private static void Reconcile()
      {
         LogHelper.Instance.Log("CheckoutFunctions.Reconcile() ");

         IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
         if (rentalShoppingCart != null)
         {
            string emailAddress = Session.Instance?.UserInfo?.Email;

            IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetSession(rentalShoppingCart.ShoppingSessionId.ToString());
            if (!String.IsNullOrEmpty(emailAddress) && shoppingSession != null)
            {
               // Skipped when the email is empty or the shopping session is not found; the
               // reconcile is sent regardless.
               shoppingSession.ShoppingCart.SetEmail(emailAddress);
            }

            // Runs before CallReconcile, so any promotion change it makes is in place before the
            // reconcile request goes out.
            rentalShoppingCart.ReValidatePromoCodeAfterVend();
            CallReconcile(rentalShoppingCart.ShoppingSessionId.ToString(),
               Session.Instance?.PersonalizationSession?.CustomerProfileNumber,
               null);
         }
      }

      /// <summary>
      /// Shared by the vend-completion path, which passes the profile number, and the offline swipe
      /// decline path, which passes null for both profile and callback.
      /// </summary>
      private static void CallReconcile(string sessionId, string customerProfileNumber, RemoteServiceCallback callback)
      {
         var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();
         kioskClientService.Transaction.Reconcile(sessionId, customerProfileNumber, callback);
      }

      /// <summary>
      /// Closes the orchestration shopping-cart session and its analytics for the current cart's
      /// session id. Called at vend completion and when checkout ends with nothing to vend; with no
      /// current cart it does nothing.
      /// </summary>
      private static void EndShoppingCartSession()
      {
         var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
         var rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;

         if (rentalShoppingCart != null)
         {
            OrchestrationService.ShoppingCartEndSession(rentalShoppingCart.ShoppingSessionId.ToString());
            OrchestrationService.CloseShoppingCartAnalytics(rentalShoppingCart.ShoppingSessionId, false);
         }
      }

      /// <summary>
      /// A null or failed login shows the wallet login error with the continue action kept, so the
      /// customer can still go on. Success shows the thanks view with the same continue action,
      /// which resumes the swipe flow.
      /// </summary>
      private static void AfterLoginAction(LoginType loginType, ILoginResult loginResult, Action swipeContinueAction)
      {
         if (loginResult == null || !loginResult.Success)
         {
            PersonalizationFunctions.ShowPerksPassLoginError(loginResult, swipeContinueAction, true);
         }
         else
         {
            // The thanks view gets a 3 second delay, the signed-in email from the login result,
            // and the swipe continue action.
            OrchestrationService.ViewShow(
               "sign_in_thanks_view",
               new SignInThanksViewParameters
               {
                  DelaySeconds = 3,
                  EmailAddress = loginResult.PersonalizationSession.LoginEmailAddress,
                  ContinueAction = swipeContinueAction,
                  PopOnlyOnViewGoBack = true
               });
         }
      }

      /// <summary>
      /// All three must hold: contactless enabled in the device-service config, PerksPassEnabled in
      /// configuration, and an EMV-capable device helper. A missing helper yields false through the
      /// == true test.
      /// </summary>
      private static bool PerksPassEnabled
      {
         get
         {
            IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();

            return Configuration.Configuration.Instance.KioskSession.DeviceService.ContactlessEnabled &&
                   Configuration.Configuration.Instance.PerksPassEnabled &&
                   deviceServiceClientHelper?.SupportsEMV == true;
         }
      }

      /// <summary>
      /// Wired as the swipe view's cancel callback in BeginCheckout; the reason string marks the
      /// check_out origin in the unwind.
      /// </summary>
      public static void SwipeViewCancel()
      {
         //Go back to the shopping cart view
         OrchestrationService.UnwindToSafe("shopping_cart_view", false, "check_out:swipe_view_cancel_func");
      }

      /// <summary>
      /// When an after-swipe offer service is registered, its flow decides the bool passed to
      /// ContinueAfterOfferFlow. Without the service, checkout continues as if the offer flow
      /// returned true.
      /// </summary>
      public static void SwipeViewContinue()
      {
         IAfterSwipeOfferService afterSwipeOfferService = ServiceLocator.Instance.GetService<IAfterSwipeOfferService>();
         if (afterSwipeOfferService != null)
         {
            afterSwipeOfferService.StartOfferFlow(ContinueAfterOfferFlow);
         }
         else
         {
            ContinueAfterOfferFlow(true);
         }
      }

      /// <summary>
      /// A false argument ends the step with no view change. Otherwise it adds multi-disc discs,
      /// starts the preposition vend if there are titles, and picks the gift-card authorize or the
      /// credit path with pre-auth defaults and the zip code prompt.
      /// </summary>
      public static void ContinueAfterOfferFlow(bool continueCheckout)
      {
         if (continueCheckout)
         {
            var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            var rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;

            if (rentalShoppingCart != null)
            {
               // Runs before the counts below are read, so any discs it adds are included in the
               // title and cart counts.
               shoppingCartService?.AddMultiDiscDiscsToRentalShoppingCart(rentalShoppingCart.ShoppingSessionId);

               if (rentalShoppingCart.TitleItems.Count > 0)
               {
                  // The flag is set before the preposition vend is invoked. ProcessAuthorizeResult
                  // reads it to abort the vend on a decline, and ContinueCheckoutFlow reads it to
                  // finish the vend rather than close the session.
                  Session.Instance.IsVendProcessStarted = true;
                  OrchestrationService.InvokePrepositionVendCallback();
               }
               else
               {
                  LogHelper.Instance.Log("Skipping call to preposition vend since there are no title products in the cart.");
               }

               // When the cart count is zero, the customer is unwound to the cart view and no
               // authorization is attempted.
               if (rentalShoppingCart.Count > 0)
               {
                  IConfiguration config = ServiceLocator.Instance.GetService<IConfiguration>();

                  // A gift card is authorized at once only with configuration present, gift cards
                  // enabled and no subscription items in the cart. Otherwise a popup sends either
                  // button back to the swipe view.
                  if (OrchestrationService.IsGiftCard())
                  {
                     if (config != null && config.GiftCardsEnabled && rentalShoppingCart.SubscriptionItems.Count == 0)
                     {
                        OrchestrationService.ViewGoBackSafe("gift card enabled. perform gc authorize", true);
                        Authorize(AuthorizeType.GCAuthorize);
                     }
                     else
                     {
                        Action goToSwipeViewAction = () => OrchestrationService.UnwindToSafe("swipe_view", false, "gift card not enabled");
                        MessagePopupViewController.ShowGiftCardNotEnabledMessage(goToSwipeViewAction, goToSwipeViewAction);
                     }
                  }
                  else
                  {
                     // Resets the variable-auth values on the shopping session to no prompt, rule
                     // 0, amount 0 and skip rule true. OnPreauthorizeComplete may later overwrite
                     // them with server values before the zip code step runs again.
                     SetPreauthorizeValues(rentalShoppingCart.ShoppingSessionId, false, 0, 0, true);
                     GetZipCodeIfRequired();
                  }
               }
               else
               {
                  OrchestrationService.UnwindToSafe("shopping_cart_view", false, "check_out:INVENTORY ERROR no barcodes, cart cleared");
               }
            }
            else
            {
               LogHelper.Instance.Log("Error in CheckoutFunctions.SwipeViewContinue.  RentalShoppingCart is null");
            }
         }
      }

      /// <summary>
      /// Always shows the zip code view. The entered code reaches ProcessZipCodeEntry and then the
      /// credit authorize.
      /// </summary>
      private static void GetZipCodeIfRequired()
      {
         Session.Instance?.CardReadAttemptCollection?.GetMostRecent();

         OrchestrationService.ViewShow("zip_code_view", new ZipCodeViewParameter
         {
            ContinueAction = ProcessZipCodeEntry
         });
      }

      /// <summary>
      /// Stores the code on UserInfo, where Authorize reads it to set the shopping session's postal
      /// code. With no UserInfo the code is dropped and the authorize goes ahead without it.
      /// </summary>
      private static void ProcessZipCodeEntry(string zipCode)
      {
         if (Session.Instance.UserInfo != null)
         {
            Session.Instance.UserInfo.PostalCode = zipCode;
         }
         // The zip view is popped before Authorize shows its own general message view.
         OrchestrationService.ViewGoBackSafe("called from CheckoutFunctions.ProcessZipCodeEntry", true);

         Authorize(AuthorizeType.AuthorizeCredit);
      }

      /// <summary>
      /// Turns a failed authorize response into a popup whose buttons both open the shopping cart.
      /// Promotion-related responses clear the cart's promotion first. A null result or cart is
      /// only logged, and no popup appears.
      /// </summary>
      public static void ProcessPrimaryAuthorizeError(IAuthorizeResult authorizeResult, IRentalShoppingCart rentalShoppingCart)
      {
         if (authorizeResult == null)
         {
            LogHelper.Instance.Log("Error in ProcessAuthError.  authorizeResult is null");
            return;
         }

         if (rentalShoppingCart == null)
         {
            LogHelper.Instance.Log("Error in ProcessAuthError.  rentalShoppingCart is null");
            return;
         }

         IConfiguration config = Configuration.Configuration.Instance;

         // The configured limits are read only to fill the message texts below; the checks
         // themselves happen in CheckOfflineValidations.
         int offlineItemsLimit = config.OfflineItemsLimit;
         int offlineGameRentalLimit = config.OfflineGameRentalLimit;
         int offlineGamePurchaseLimit = config.OfflineGamePurchaseLimit;

         var response = authorizeResult.Response;
         // One action serves both popup buttons, so dismissing the error always returns to the
         // shopping cart view.
         Action goToRentalShoppingCartAction = ShoppingCartViewFunctions.ViewShoppingCart;

         // Set before any Resources string is read below, so every header, text and button label
         // resolves in the current UI language.
         OrchestrationService.SetCurrentUICulture();
         string messageHeader = string.Empty;
         string messageText = string.Empty;
         string okayButtonText = Resources.okay.ToUpper();
         string messageCategory = null;

         // Defaults to the singular word. Only the two limit-exceeded cases switch it to the
         // plural.
         string gameLower = Resources.offline_game_limit_exceeded_message_game;

         // The switch compares the response string with the Constants values. Any unlisted
         // response, a null one included, falls to default and gets the generic authorization
         // failure text.
         switch (response)
         {
            case Constants.OfflineItemsLimitZero:
               // The zero-limit cases use the constant itself as their category, while the
               // exceeded and online cases use separate camel-case category strings.
               messageCategory = Constants.OfflineItemsLimitZero;
               messageHeader = Resources.oops;
               messageText = Resources.offline_items_limit_zero_message;
               break;
            case Constants.OfflineGameRentalAndPurchaseLimitZero:
               messageCategory = Constants.OfflineGameRentalAndPurchaseLimitZero;
               messageHeader = Resources.oops;
               // Formatted with the overall item limit, not either game limit.
               messageText = string.Format(Resources.offline_game_rental_and_purchase_limit_zero_message,
                  offlineItemsLimit);
               break;
            case Constants.OfflineGameRentalLimitZero:
               messageCategory = Constants.OfflineGameRentalLimitZero;
               messageHeader = Resources.oops;
               messageText = string.Format(Resources.offline_game_rental_limit_zero_message, offlineItemsLimit);
               break;
            case Constants.OfflineGamePurchaseLimitZero:
               messageCategory = Constants.OfflineGamePurchaseLimitZero;
               messageHeader = Resources.oops;
               messageText = string.Format(Resources.offline_game_purchase_limit_zero_message, offlineItemsLimit);
               break;
            case Constants.OfflineGameRentalLimitExceeded:
               messageCategory = "offlineGameRentalLimitExceeded";
               messageHeader = Resources.offline_game_rental_limit_exceeded_message_header;
               gameLower = Resources.offline_game_limit_exceeded_message_game;
               // Example: OfflineGameRentalLimit 2 selects the plural word, while 1 or 0 keeps the
               // singular one.
               if (offlineGameRentalLimit > 1)
                  gameLower = Resources.offline_game_limit_exceeded_message_games;

               // Format arguments in order: overall item limit, game rental limit, then the
               // singular or plural game word.
               messageText = string.Format(Resources.offline_game_rental_limit_exceeded_message,
                  offlineItemsLimit, offlineGameRentalLimit, gameLower);
               break;
            case Constants.OfflineGamePurchaseLimitExceeded:
               messageCategory = "offlineGamePurchaseLimitExceeded";
               messageHeader = Resources.offline_game_purchase_limit_exceeded_message_header;
               gameLower = Resources.offline_game_limit_exceeded_message_game;
               if (offlineGamePurchaseLimit > 1)
                  gameLower = Resources.offline_game_limit_exceeded_message_games;

               messageText = string.Format(Resources.offline_game_purchase_limit_exceeded_message,
                  offlineItemsLimit, offlineGamePurchaseLimit, gameLower);
               break;
            case Constants.OfflineItemsLimitExceeded:
               messageCategory = "offlineItemsLimitExceeded";
               messageHeader = Resources.offline_items_limit_exceeded_message_header;
               messageText = string.Format(Resources.offline_items_limit_exceeded_message, offlineItemsLimit);
               break;
            // The online limit cases show fixed texts with no numbers filled in.
            case Constants.GameLimitExceeded:
               messageHeader = Resources.game_limit_exceeded_message_header;
               messageCategory = "gameLimitExceededOnline";
               messageText = Resources.game_limit_exceeded_message;
               break;
            case Constants.RentalLimitExceeded:
               messageHeader = Resources.rental_limit_exceeded_message_header;
               messageCategory = "rentalLimitExceededOnline";
               messageText = Resources.rental_limit_exceeded_message;
               break;
            case Constants.NewCustomerRentalLimitExceeded:
               messageHeader = Resources.rental_limit_exceeded_message_header;
               messageCategory = "newCustomerRentalLimitExceededOnline";
               messageText = Resources.rental_limit_exceeded_new_customer_message;
               break;
            // A postal code mismatch shares the cardNotAuthorized category with the default case
            // but has its own message.
            case Constants.AvsFailure:
               messageCategory = "cardNotAuthorized";
               messageHeader = null;
               messageText = Resources.postal_code_mismatch_message;
               break;
            case Constants.CodeNotValid:
               // Cleared before the popup, so the cart the customer returns to no longer carries
               // the rejected code.
               rentalShoppingCart.ClearPromoCode();
               messageCategory = "promoNotValid";
               messageHeader = Resources.promo_code_not_valid_message_title;
               messageText = Resources.promo_code_not_valid_message;
               break;
            case Constants.CodeAlreadyUsed:
               // While the rent-two in-cart offer runs, the offer is suppressed and its made and
               // cancelled flags are reset before the code is cleared, so it is not offered again.
               if (PromotionService.Instance.IsRentTwoInCartOfferRunning)
               {
                  rentalShoppingCart.InCartDoNotShow = true;
                  rentalShoppingCart.InCartPromoOfferMade = false;
                  rentalShoppingCart.InCartPromoOfferCancel = false;
               }

               rentalShoppingCart.ClearPromoCode();
               messageCategory = "promoAlreadyUsed";
               messageHeader = Resources.promo_code_already_used_message_title;
               messageText = Resources.promo_code_already_used_message;
               break;
            case Constants.CodeNotValidAtThisLocation:
               rentalShoppingCart.ClearPromoCode();
               messageCategory = "promoInvalidLocation";
               messageHeader = Resources.promo_code_not_valid_location_title;
               messageText = Resources.promo_code_not_valid_location_message;
               break;
            // This case sets no category, so the popup gets only authorizationDecline.
            case Constants.NewCustomerOnly:
               rentalShoppingCart.ClearPromoCode();
               messageHeader = Resources.promo_code_transaction_error_title;
               messageText = Resources.promo_code_new_customer_only_message;
               break;
            // Also sets no category, and the popup shows no header.
            case Constants.OfflineSellThruNewRefused:
               messageHeader = null;
               messageText = Resources.sell_thru_new_offline_denied;
               break;
            case Constants.OfflineGCDeclined:
               messageCategory = "braritoCardKioskOffline";
               messageHeader = Resources.gc_offline_declined_title;
               messageText = Resources.gc_offline_declined;
               break;
            case Constants.GCInsufficientBalance:
               messageCategory = "braritoCardInsufficientFunds";
               messageHeader = Resources.gc_insufficient_balance_title;
               // The balance from the authorize result is formatted into the message.
               messageText = string.Format(Resources.gc_insufficient_balance, authorizeResult.GiftCardBalance);
               break;
            case Constants.GCRentalLimitExceeded:
               messageCategory = "braritoCardRentalLimitExceeded";
               messageHeader = Resources.gc_rental_limit_exceeded_title;
               messageText = string.Format(Resources.gc_rental_limit_exceeded, authorizeResult.GiftCardMaxDiscs);
               break;
            // Both decline codes share the gift-card decline texts and set no category.
            case Constants.GCDeclined:
            case Constants.Declined:
               messageHeader = Resources.gc_declined_title;
               messageText = Resources.gc_declined;
               break;
            case Constants.EnforceAccertify:
               messageCategory = "accertifyRejectedGames";
               messageHeader = Resources.accertify_enforce_accertify_header;
               messageText = Resources.accertify_enforce_accertify_message;
               break;
            case Constants.BlockedMobileOrEMVContactless:
               messageCategory = Constants.BlockedMobileOrEMVContactless;
               messageHeader = Resources.transaction_blocking_service_error_header;
               messageText = Resources.transaction_blocking_service_error_message;
               break;
            case Constants.CardCPDifferentFromSubCP:
               messageCategory = Constants.CardCPDifferentFromSubCP;
               messageHeader = Resources.auth_error_card_linked_to_different_customer_profile_title;
               messageText = Resources.auth_error_card_linked_to_different_customer_profile_message;
               break;
            case Constants.OfflineSubscriptionDeclined:
               messageCategory = "braritoCardKioskOfflineSubscription";
               messageHeader = null;
               messageText = Resources.authorization_failure_message;
               break;
            default:
               messageCategory = "cardNotAuthorized";
               messageHeader = null;
               messageText = Resources.authorization_failure_message;
               break;
         }

         // authorizationDecline is always the first category. The specific one is appended when
         // not blank. Example: CodeNotValid yields authorizationDecline and promoNotValid;
         // Declined yields only authorizationDecline.
         var messageCategories = new List<string>()
         {
            "authorizationDecline"
         };

         if (!string.IsNullOrWhiteSpace(messageCategory))
         {
            messageCategories.Add(messageCategory);
         }

         MessagePopupViewController.ShowAuthErrorMessage(messageHeader, messageText, okayButtonText, goToRentalShoppingCartAction, goToRentalShoppingCartAction, messageCategories);
      }


      /// <summary>
      /// First step of the success chain. A failed BraritoPlus subscription in an otherwise
      /// approved authorize shows a popup that, once dismissed, goes back and continues. Either way
      /// the continue action runs, so checkout is not stopped.
      /// </summary>
      private static void ShowNonCriticalAuthorizeErrorIfNeeded(IAuthorizeResult authorizeResult, Action continueAction)
      {
         if (AuthorizeResultHasSubscriptionFailure(authorizeResult, SubscriptionType.BraritoPlus))
         {
            MessagePopupViewController.ShowBraritoPlusAuthorizeErrorMessage(() =>
            {
               OrchestrationService.ViewGoBackSafe("BraritoPluusSubscriptionAuthorizeError", true);
               continueAction?.Invoke();
            });
         }
         else
         {
            continueAction?.Invoke();
         }
      }

      /// <summary>
      /// True only when there is a current cart and a result, the cart holds a subscription of the
      /// given type, and SubscriptionTransactionSuccess is false. A missing cart or result counts
      /// as no failure.
      /// </summary>
      private static bool AuthorizeResultHasSubscriptionFailure(IAuthorizeResult authorizeResult, SubscriptionType subscriptionType)
      {
         bool isFailure = false;

         IRentalShoppingCart rentalShoppingCart =
            ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

         if (rentalShoppingCart != null && authorizeResult != null)
         {
            if (rentalShoppingCart.HasSubscriptionItem(subscriptionType))
            {
               if (!authorizeResult.SubscriptionTransactionSuccess)
               {
                  isFailure = true;
               }
            }
         }

         return isFailure;
      }

      /// <summary>
      /// Only a cart with a multi-disc item gets the extra view, which receives the callback as its
      /// parameter. Any other cart, or no cart, invokes the callback directly.
      /// </summary>
      public static void ShowMultiDiscVendViewIfNeeded(Action continueCheckoutCallback)
      {
         IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
         if (rentalShoppingCart?.HasMultiDiscItem() == true)
         {
            OrchestrationService.ViewShow("multi_disc_vend_view", continueCheckoutCallback);
         }
         else
         {
            continueCheckoutCallback?.Invoke();
         }
      }

      /// <summary>
      /// Always shows the view and passes the pickup callback as its parameter.
      /// </summary>
      public static void ShowReservationDetailsView(Action continueReservationPickupCallback)
      {
         OrchestrationService.ViewShow("reservation_details_view", continueReservationPickupCallback);
      }

      /// <summary>
      /// Local offline rules for an authorize that was offline or standalone. The first matching
      /// rule sets the response code and later rules are skipped. Cart counts are added to the
      /// counts already pending in QueueFunctions, so limits apply across pending work too. Returns
      /// true only when no rule set a response.
      /// </summary>
      public static bool CheckOfflineValidations(out string response)
      {
         response = null;

         IConfiguration config = Configuration.Configuration.Instance;
         // Pending counts are added to this cart's counts in every limit comparison below.
         QueuedPendingCounts pendingCounts = QueueFunctions.GetPendingCounts();

         var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
         ISession session = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
         IRentalShoppingCart rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;

         int subscriptionsCount = rentalShoppingCart?.SubscriptionItems?.Count ?? 0;
         int rentalGameCount =
            rentalShoppingCart.TitleItems.Count(
               x => x.Action == RentalShoppingCartItemAction.Rent && x.TitleFamily == TitleFamily.Game);
         int purchaseGameCount =
            rentalShoppingCart.TitleItems.Count(
               x => x.Action == RentalShoppingCartItemAction.Purchase && x.TitleFamily == TitleFamily.Game);
         int rentalMovieCount =
            rentalShoppingCart.TitleItems.Count(
               x => x.Action == RentalShoppingCartItemAction.Rent && x.TitleFamily == TitleFamily.Movie);
         int purchaseMovieCount =
            rentalShoppingCart.TitleItems.Count(
               x => x.Action == RentalShoppingCartItemAction.Purchase && x.TitleFamily == TitleFamily.Movie);
         int totalItems = rentalShoppingCart.Count;

         if (session?.TrackData?.CardSourceType == CardSourceType.Magnetic)
         {
            // Any magnetic read is declined offline before any limit is checked.
            response = Constants.OfflineSwipeDeclined;
         }
         else if (session?.TrackData != null && session.TrackData.IsInTechnicalFallback 
            && session.TrackData.CardSourceType == CardSourceType.Magnetic && session.TrackData.CardHasChip)
         {
            response = Constants.OfflineFallbackDecline;
         }
         else if (OrchestrationService.IsGiftCard())
         {
            response = Constants.OfflineGCDeclined;
         }
         else if (config.OfflineItemsLimit == 0)
         {
            // An overall limit of zero refuses every offline cart, whatever it holds.
            response = Constants.OfflineItemsLimitZero;
         }
         else if (config.OfflineGameRentalLimit == 0 && config.OfflineGamePurchaseLimit == 0 &&
            ((pendingCounts.GameRentalCount + rentalGameCount + pendingCounts.GamePurchaseCount + purchaseGameCount) > 0))
         {
            // Example: both game limits 0, nothing pending, one game purchase in the cart gives a
            // sum of 1, which is above 0, so this code is set. A cart with no games and none
            // pending falls through.
            response = Constants.OfflineGameRentalAndPurchaseLimitZero;
         }
         else if (config.OfflineGameRentalLimit == 0 && (pendingCounts.GameRentalCount + rentalGameCount) > 0)
         {
            // Reached only when the purchase limit is not also zero or no game is involved in
            // total; a rental limit of zero refuses any pending or cart game rental.
            response = Constants.OfflineGameRentalLimitZero;
         }
         else if (config.OfflineGamePurchaseLimit == 0 && (pendingCounts.GamePurchaseCount + purchaseGameCount) > 0)
         {
            response = Constants.OfflineGamePurchaseLimitZero;
         }
         else if ((pendingCounts.GameRentalCount + rentalGameCount) > config.OfflineGameRentalLimit)
         {
            // Example: rental limit 2, one pending, two in the cart gives 3, which is above 2, so
            // the cart is refused. One pending and one in the cart gives 2, which passes.
            response = Constants.OfflineGameRentalLimitExceeded;
         }
         else if ((pendingCounts.GamePurchaseCount + purchaseGameCount) > config.OfflineGamePurchaseLimit)
         {
            response = Constants.OfflineGamePurchaseLimitExceeded;
         }
         else if ((pendingCounts.TotalCount + totalItems) > config.OfflineItemsLimit)
         {
            // Uses the total pending count plus the cart's whole Count, not only titles.
            response = Constants.OfflineItemsLimitExceeded;
         }
         else if (subscriptionsCount > 0)
         {
            // Subscriptions are refused offline, but only after all the limit checks pass.
            response = Constants.OfflineSubscriptionDeclined;
         }
         else
         {
            // keep this as the last check as it requires the db query.
            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();

            // Each title's product is fetched from the data service. The first SellThruNew product
            // sets the refusal and stops the loop.
            foreach (IRentalShoppingCartTitleItem eachItem in rentalShoppingCart.TitleItems)
            {
               IKioskProduct kioskProduct = null;
               dataService?.GetProduct(eachItem.ProductId, true, out kioskProduct);

               if ((kioskProduct as ITitleProduct).SellThruNew)
               {
                  response = Constants.OfflineSellThruNewRefused;
                  break;
               }
            }
         }

         // Example: a chip card, not a gift card, within every limit, with no subscription and no
         // SellThruNew title leaves response null, so the method returns true.
         return string.IsNullOrEmpty(response);
      }


      /// <summary>
      /// Reports only when the track data service is the device-service implementation and a client
      /// helper is registered; otherwise the result is not reported.
      /// </summary>
      public static void ReportAuthorizeResultToDeviceService(bool authorizeSuccessful)
      {
         ITrackDataService trackDataService = ServiceLocator.Instance.GetService<ITrackDataService>();
         if (trackDataService is IDeviceServiceTrackDataService)
         {
            IDeviceServiceClientHelper helper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();

            if (helper != null)
            {
               helper.ReportAuthorizeResult(authorizeSuccessful);
            }
         }
      }

      /// <summary>
      /// Attaches the result to the newest card-read attempt, where
      /// GetMostRecentCardReadAttemptAuthorizeResult reads it for the subscription confirmation
      /// check. With no attempt it is dropped.
      /// </summary>
      public static void SetReadCardAttemptAuthorizeResult(IAuthorizeResult authorizeResult)
      {
         ICardReadAttempt cardReadAttempt = Session.Instance?.CardReadAttemptCollection?.GetMostRecent();
         if (cardReadAttempt != null)
         {
            cardReadAttempt.AuthorizeResult = authorizeResult;
         }
      }

      /// <summary>
      /// Returns null when there is no session, collection or attempt, which
      /// ShowSubscriptionSignUpConfirmationView treats as no confirmation.
      /// </summary>
      public static IAuthorizeResult GetMostRecentCardReadAttemptAuthorizeResult()
      {
         ICardReadAttempt cardReadAttempt = Session.Instance?.CardReadAttemptCollection?.GetMostRecent();

         if (cardReadAttempt == null)
         {
            return null;
         }

         return cardReadAttempt.AuthorizeResult;
      }

      /// <summary>
      /// Shows please_wait_view on the UI scheduler, flags the session as waiting, and starts a
      /// named timer. If no reconnect pops the view first, the timer puts the kiosk into
      /// maintenance mode. The caller blocks on Wait until that UI work has run.
      /// </summary>
      public static void ShowPleaseWaitBecauseOfDisconnectedCardReader()
      {
         IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
         var uiTask = System.Threading.Tasks.Task.Factory.StartNew(
            () =>
            {
               LogHelper.Instance.Log("Showing please_wait_view while waiting for card reader reconnection.");
               if (Session.Instance != null)
               {
                  Session.Instance.WaitingForCardReaderConnection = true;
               }
               OrchestrationService.ViewShow("please_wait_view");
               // Uses the configured duration, or 90000 ms when no configuration service is
               // registered. The same value is the timer's due time and period.
               int waitTimeInMilliseconds = ServiceLocator.Instance.GetService<IConfiguration>()?
                     .KioskSession.DeviceService.DeviceServicePleaseWaitDuration ?? 90000;

               ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
               timerService?.CreateTimer(
                  Constants.PleaseWaitTimer,
                  waitTimeInMilliseconds,
                  waitTimeInMilliseconds,
                  (state) =>
                  {
                     // Removed first so the periodic timer, whose period equals its due time, does
                     // not fire a second time.
                     RemovePleaseWaitTimer();
                     LogHelper.Instance.Log("please_wait_view timed out.  Attempt to enter maintenance mode");
                     Brarito.Rental.Model.IBraritoRental braritoRental = ServiceLocator.Instance.GetService<Brarito.Rental.Model.IBraritoRental>();
                     Session.Instance.WaitingForCardReaderConnection = false;
                     if (braritoRental != null)
                     {
                        braritoRental.EnterMaintenanceModeBecauseOfDisconnectedCardReader();
                     }

                  })?.Start();
            },
            CancellationToken.None,
            TaskCreationOptions.None,
            viewService.UITaskScheduler);
         // Blocks until the view is shown and the timer is created, so a reconnect handled
         // afterwards finds the timer in place.
         uiTask.Wait();
      }

      /// <summary>
      /// Shared by the timeout callback and the reconnect path. The timer is found by its Constants
      /// name, and a missing timer makes this a no-op.
      /// </summary>
      private static void RemovePleaseWaitTimer()
      {
         ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
         ITimer timer = timerService.GetTimer(Constants.PleaseWaitTimer);
         if (timer != null)
         {
            timer?.Stop();
            timerService.RemoveTimer(Constants.PleaseWaitTimer);
         }
      }

      /// <summary>
      /// Clears the waiting flag at once, then on the UI scheduler pops the view only if
      /// please_wait_view is on top. If another view covers it, nothing is popped and the timer
      /// keeps running.
      /// </summary>
      public static void PopPleaseWaitViewBecauseCardReaderReconnected()
      {
         if (Session.Instance != null)
         {
            Session.Instance.WaitingForCardReaderConnection = false;
         }

         IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
         var uiTask = System.Threading.Tasks.Task.Factory.StartNew(
            () =>
            {
               if (viewService?.Peek() == "please_wait_view")
               {
                  RemovePleaseWaitTimer();
                  viewService.GoBackSafe("PopPleaseWaitViewBecauseCardReaderReconnected", false);
               }
            },
            CancellationToken.None,
            TaskCreationOptions.None,
            viewService.UITaskScheduler);
         uiTask.Wait();
      }

      /// <summary>
      /// Does nothing when the shopping session is not found; a missing ShoppingCart on the session
      /// also skips the update.
      /// </summary>
      private static void SetShoppingSessionPostalCode(Guid shoppingSessionId, string postalCode)
      {
         var shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetSession(shoppingSessionId.ToString());
         if (shoppingSession == null)
         {
            return;
         }

         shoppingSession.ShoppingCart?.SetPostalCode(postalCode);
      }

      /// <summary>
      /// Writes the variable-auth values onto the shopping session's cart. An unknown session id
      /// makes this a no-op.
      /// </summary>
      private static void SetPreauthorizeValues(Guid sessionId, bool authAcceptFlag, int authRuleId, decimal authAmount, bool skipAuthRule)
      {
         var sessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
         sessionService.GetSession(sessionId.ToString())?.ShoppingCart.SetVariableAuthValues(authAcceptFlag, authRuleId, authAmount, skipAuthRule);
      }

      /// <summary>
      /// Callback for the pre-authorize request. It reads PreauthorizeResult from the result
      /// properties, ignores it unless it belongs to the current cart's session, stores it on the
      /// Session, and applies its prompt, rule, amount and skip values. It then queues the zip code
      /// view on the UI scheduler.
      /// </summary>
      public static void OnPreauthorizeComplete(IRemoteServiceResult result)
      {
         if (result != null)
         {
            var returnValueObject = result.Properties.ContainsKey("PreauthorizeResult")
                                       ? result.Properties["PreauthorizeResult"] as IPreauthorizeResult
                                       : null;

            if (returnValueObject != null)
            {
               IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
               // Comparing session ids drops a late result that arrives after the cart has moved
               // on to a new shopping session.
               if (rentalShoppingCart != null && rentalShoppingCart.ShoppingSessionId == returnValueObject.SessionId)
               {
                  Session.Instance.PreauthorizeResult = returnValueObject;

                  Dictionary<string, string> eventData = new Dictionary<string, string>();
                  eventData.Add("online", returnValueObject.IsOnline.ToString());
                  eventData.Add("timestamp", DateTime.Now.ToString("MM/dd/yyyy HH:mm tt"));
                  // Recorded as type preauth with the online flag; approved is left null.
                  AddEventAuthorization(rentalShoppingCart.ShoppingSessionId, "preauth", returnValueObject.IsOnline);

                  SetPreauthorizeValues(rentalShoppingCart.ShoppingSessionId,
                     returnValueObject.PromptRequired,
                     returnValueObject.AuthRuleId,
                     returnValueObject.AuthAmount,
                     returnValueObject.SkipAuthRule);

                  IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();

                  // Without a UI scheduler the zip code view is not shown from here.
                  if (viewService?.UITaskScheduler != null)
                  {
                     var uiTask = System.Threading.Tasks.Task.Factory.StartNew(
                     () =>
                     {
                        GetZipCodeIfRequired();
                     },
                     CancellationToken.None,
                     TaskCreationOptions.None,
                     viewService.UITaskScheduler);
                  }
               }
               else
               {
                  LogHelper.Instance.Log(string.Format("OnPreauthorizeComplete - preauthorize result not processed.  Session {0} is no longer current.", returnValueObject.SessionId));
               }
            }
            else
            {
               LogHelper.Instance.Log("Error in OnPreauthorizeComplete - preauthorize result is missing.");
            }
         }
         else
         {
            LogHelper.Instance.Log("Error in OnPreauthorizeComplete - result is null");
         }
      }

      /// <summary>
      /// Sends the authorize request for the current cart. It first copies the zip code to the
      /// shopping session for credit, reassigns barcodes, and shows the authorization message view.
      /// An in-cart promotion is dropped if a title has an inventory error. OnAuthorizeComplete
      /// receives the reply.
      /// </summary>
      public static void Authorize(AuthorizeType authorizeType)
      {
         var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
         IRentalShoppingCart rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;
         if (rentalShoppingCart != null)
         {
            LogHelper.Instance.Log(
               string.Format("{0} for Session ID: {1}", authorizeType, rentalShoppingCart?.ShoppingSessionId));

            ISession session = Session.Instance;
            if (authorizeType == AuthorizeType.AuthorizeCredit && session != null)
            {
               // Only credit authorization copies the postal code; the gift-card path never
               // reaches ProcessZipCodeEntry.
               if (session.UserInfo?.PostalCode != null && rentalShoppingCart != null)
               {
                  SetShoppingSessionPostalCode(rentalShoppingCart.ShoppingSessionId, session?.UserInfo?.PostalCode);
               }
            }

            // Barcodes are assigned again and the returned list is not used; the loop below
            // inspects item statuses after this call.
            shoppingCartService?.AssignBarcodesToVend(rentalShoppingCart);

            bool removedPromoCodeDueToInventoryError = false;
            foreach (var item in rentalShoppingCart.TitleItems)
            {
               LogHelper.Instance.Log(string.Format("Session add Line Item: {0}  for  {1} Price: {2} {3}-{4} {5} ",
                  item?.Barcode, item.Action, item.Price, item.TitleFamily, item.TitleType, item.SourceType));
               
               // Any title with InventoryError sets the flag that later clears an in-cart
               // promotion.
               if (item.Status == LineItemStatus.InventoryError)
               {
                   removedPromoCodeDueToInventoryError = true;
               }
            }

            OrchestrationService.SetCurrentUICulture();
            // The idle timer is disabled on entry and not re-enabled on leave, so the kiosk does
            // not time out while waiting for the authorize reply.
            OrchestrationService.ViewShow("general_message_view", new GeneralMessageViewModel
            {
               DisableIdleTimerOnEnter = true,
               EnableIdleTimerOnLeave = false,
               MessageText = Resources.authorization_message
            });

            //Clear InCart promocode if inventory is blocked cannot proceed to checkout
            if (removedPromoCodeDueToInventoryError && rentalShoppingCart.Promotion != null && rentalShoppingCart.Promotion.Name == PromotionService.Instance.GetInCartPromoCode())
            {
               LogHelper.Instance.Log("> Inventory Error: In-Cart promo code " + rentalShoppingCart.Promotion?.Name + " cleared.");
                rentalShoppingCart.ClearPromoCode();
            }

            string customerProfileNumber = session?.PersonalizationSession?.CustomerProfileNumber;

            // Asynchronous call; the outcome arrives in OnAuthorizeComplete, which drops it if the
            // cart's session has changed by then.
            ServiceLocator.Instance.GetService<IKioskClientService>().Transaction.Authorize(
                rentalShoppingCart.ShoppingSessionId,
                authorizeType,
                customerProfileNumber,
                OnAuthorizeComplete);
         }
         else
         {
            LogHelper.Instance.Log("Error in CheckoutFunctions.Authorize.  RentalShoppingCart is null.");
         }
      }

      /// <summary>
      /// Maps AuthorizeCredit to authorize and every other type to gc_authorize for the analytics
      /// record.
      /// </summary>
      private static string GetAuthorizeTypeText(AuthorizeType authorizeType)
      {
         switch (authorizeType)
         {
            case AuthorizeType.AuthorizeCredit:
               return "authorize";
            default:
               return "gc_authorize";
         }
      }

      /// <summary>
      /// Callback for the authorize request. Results for another session, or arriving in
      /// maintenance mode, are logged and dropped. Otherwise it works out approval, reports it to
      /// the device service, commits the cart on approval, clears the promotion on a D003 error,
      /// records analytics and hands the result to ProcessAuthorizeResult.
      /// </summary>
      private static void OnAuthorizeComplete(IRemoteServiceResult remoteServiceResult)
      {
         if (remoteServiceResult != null)
         {
            var returnValueObject = remoteServiceResult.Properties.ContainsKey("AuthorizeResult")
                                       ? remoteServiceResult.Properties["AuthorizeResult"] as IAuthorizeResult
                                       : null;

            if (returnValueObject != null)
            {
               IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
               if (rentalShoppingCart != null && rentalShoppingCart.ShoppingSessionId == returnValueObject.SessionId)
               {
                  IApplicationState applicationState = ServiceLocator.Instance.GetService<IApplicationState>();

                  bool isInMaintenanceMode = applicationState?.IsInMaintenanceMode ?? false;

                  if (!isInMaintenanceMode)
                  {
                     bool isCreditCardAuthorization = returnValueObject.AuthorizeType == AuthorizeType.AuthorizeCredit;
                     bool isGCAuthorization = returnValueObject.AuthorizeType == AuthorizeType.GCAuthorize;

                     // Approval compares Response with the Ok name of the enum for the result's
                     // type. Example: a credit result with Response "Ok" is approved; a result of
                     // any other type is not. This happens before ProcessAuthorizeResult can
                     // change Success for an offline result, so the commit and device report here
                     // do not see that change.
                     bool isAuthorized = (isCreditCardAuthorization && returnValueObject.Response == AuthorizeResponse.Ok.ToString()) ||
                        (isGCAuthorization && returnValueObject.Response == GCAuthorizeResponse.Ok.ToString());

                     ReportAuthorizeResultToDeviceService(isAuthorized);
                     if (isAuthorized)
                     {
                        // The cart is committed only for an approved response.
                        OrchestrationService.ShoppingCartCommit(rentalShoppingCart.ShoppingSessionId.ToString(), "User checked out successfully.", false);
                     }
                     else if (remoteServiceResult?.Errors != null && remoteServiceResult.Errors.ContainsCode("(D003)"))
                     {
                        // An error list containing D003 on an unapproved authorize drops the
                        // cart's promotion.
                        LogHelper.Instance.Log("> Invalid Promo code " + rentalShoppingCart.Promotion?.Name + " cleared.");
                        rentalShoppingCart.ClearPromoCode();
                     }

                     // The analytics record carries the computed approval, not the Success flag.
                     AddEventAuthorization(rentalShoppingCart.ShoppingSessionId, GetAuthorizeTypeText(returnValueObject.AuthorizeType), returnValueObject.IsOnline, isAuthorized);
                     AnalyticsAddAuthAccountInfo(returnValueObject);
                     ProcessAuthorizeResult(returnValueObject);
                  }
                  else
                  {
                     LogHelper.Instance.Log(string.Format("OnAuthorizeComplete - authorize result not processed for session {0}.  Kiosk is in maintenanance mode", returnValueObject.SessionId));
                  }
               }
               else
               {
                  LogHelper.Instance.Log(string.Format("OnAuthorizeComplete - authorize result not processed.  Session {0} is no longer current.", returnValueObject.SessionId));
               }
            }
            else
            {
               LogHelper.Instance.Log("Error in OnAuthorizeComplete - authorize result is missing.");
            }
         }
         else
         {
            LogHelper.Instance.Log("Error in OnAuthorizeComplete - result is null");
         }
      }

      /// <summary>
      /// Stores the result on the newest card-read attempt and applies the offline rules when
      /// offline or standalone. It copies the opt-in status and account ids to the cart and user,
      /// then branches on Success on the UI scheduler.
      /// </summary>
      private static void ProcessAuthorizeResult(IAuthorizeResult authorizeResult)
      {
         LogHelper.Instance.Log("ProcessAuthorizeResult");

         if (authorizeResult == null)
         {
            LogHelper.Instance.Log("Error in ProcessAuthorizeResult.  authorizeResult is null");
         }
         else
         {
            SetReadCardAttemptAuthorizeResult(authorizeResult);

            if (!authorizeResult.IsOnline || authorizeResult.StandAlone)
            {
               // Runs before Success is read below, so offline validation can turn an offline
               // result into a success or a refusal with a local response code.
               PrcoessOfflineOrStandAloneAuthorizeResult(authorizeResult);
            }

            var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            IRentalShoppingCart rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;
            OptInConfirmationStatus status = OptInConfirmationStatus.Unknown;
            if (rentalShoppingCart != null)
            {
               // Parsed ignoring case. An unparseable status leaves the cart's opt-in status
               // unchanged.
               var allowed = Enum.TryParse(authorizeResult.ConfirmationStatus, true, out status);
               if (allowed)
               {
                  rentalShoppingCart.MarketingOptInConfirmationStatus = status;
               }
            }

            if (Session.Instance?.UserInfo != null)
            {
               // Overwritten even when the result's values are null, replacing whatever UserInfo
               // held before.
               Session.Instance.UserInfo.CustomerProfileNumber = authorizeResult?.CustomerProfileNumber;
               Session.Instance.UserInfo.AccountNumber = authorizeResult?.AccountNumber;
            }

            LogHelper.Instance.Log("setting UserInfo.CustomerProfileNumber to " + authorizeResult?.CustomerProfileNumber);
            LogHelper.Instance.Log("setting UserInfo.AccountNumber to " + authorizeResult?.AccountNumber);

            IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
            // The branch runs on the UI thread because both outcomes show views.
            var uiTask = System.Threading.Tasks.Task.Factory.StartNew(
               () =>
               {
                  if (authorizeResult.Success)
                  {
                     ProcessAuthorizeSuccessResult(authorizeResult);
                  }
                  else
                  {
                     // Undoes the preposition vend started in ContinueAfterOfferFlow. Clearing the
                     // flag also stops ContinueCheckoutFlow from finishing a vend later.
                     if (Session.Instance?.IsVendProcessStarted == true)
                     {
                        Session.Instance.IsVendProcessStarted = false;
                        OrchestrationService.InvokePrepositionVendAbortCallback();
                     }

                     // This response is set by CheckOfflineValidations for a magnetic read while
                     // offline or standalone.
                     if (authorizeResult.Response == Constants.OfflineSwipeDeclined)
                     {
                        if (rentalShoppingCart != null)
                        {
                           foreach (IRentalShoppingCartTitleItem cartTitleItem in rentalShoppingCart.TitleItems)
                           {
                              // Statuses are switched around the reconcile: PendingValidate while
                              // the promotion is revalidated and the reconcile is issued, then
                              // TechnicalFallBack on every title afterwards.
                              cartTitleItem.Status = LineItemStatus.PendingValidate;
                           }

                           rentalShoppingCart?.ReValidatePromoCodeAfterVend();
                           CallReconcile(rentalShoppingCart?.ShoppingSessionId.ToString(), null, null);

                           foreach (IRentalShoppingCartTitleItem cartTitleItem in rentalShoppingCart.TitleItems)
                           {
                              cartTitleItem.Status = LineItemStatus.TechnicalFallBack;
                           }

                           Action goToShoppingCartAction = () => viewService.UnwindToSafe("shopping_cart_view", false, "offline error complete");

                           // Uses the continue button text, and either button unwinds to the
                           // shopping cart view.
                           MessagePopupViewController.ShowAuthErrorMessage(null, Resources.authorization_failure_message, Resources.continue_button, goToShoppingCartAction, goToShoppingCartAction, null);
                        }
                     }
                     else
                     {
                        // Every other decline goes through the response-to-message mapping.
                        ProcessPrimaryAuthorizeError(authorizeResult, rentalShoppingCart);
                     }
                  }
               },
               CancellationToken.None,
               TaskCreationOptions.None,
               viewService?.UITaskScheduler);
         }
      }

      /// <summary>
      /// Stops the idle timer, then runs three steps in order, each receiving the next as its
      /// callback: the subscription failure popup, then the multi-disc view, then the email check.
      /// </summary>
      private static void ProcessAuthorizeSuccessResult(IAuthorizeResult authorizeResult)
      {
         LogHelper.Instance.Log("ProcessAuthorizeSuccessResult");

         OrchestrationService.StopIdleTimer("idle_timer");

         ShowNonCriticalAuthorizeErrorIfNeeded(authorizeResult, () => ShowMultiDiscVendViewIfNeeded(() => CheckIfEmailEntryIsNeeded(authorizeResult)));
      }

      /// <summary>
      /// Chooses the receipt email: the authorize result's email first, then the session user's,
      /// else none. It writes the choice back onto the result and marks it as having a profile when
      /// logged in. Then it goes to the sweepstakes confirmation, the receipt, or the email prompt.
      /// </summary>
      private static void CheckIfEmailEntryIsNeeded(IAuthorizeResult authorizeResult)
      {
         string emailAddress = null;

         if (!string.IsNullOrEmpty(authorizeResult?.Email))
         {
            LogHelper.Instance.Log("Getting email address from authorize result");

            emailAddress = authorizeResult?.Email;
         }
         else if (!string.IsNullOrEmpty(Session.Instance.UserInfo?.Email))
         {
            LogHelper.Instance.Log("Getting email address from session (signed in/up)");

            emailAddress = Session.Instance.UserInfo?.Email;
         }
         else
         {
            LogHelper.Instance.Log("Email address not available.  Prompt user for one");
         }

         // A null choice clears any email the result carried, so later steps see no address.
         authorizeResult.Email = emailAddress;

         // HasProfile is only ever set to true here; a result already marked keeps its value when
         // logged out.
         if (Session.Instance.PersonalizationSession?.IsLoggedIn == true)
         {
            authorizeResult.HasProfile = true;
         }

         IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

         // Requires the studio sweepstakes flag and at least one title whose lower-cased studio
         // equals the fixed studio string.
         bool shouldShowSonyMessageView =
            Configuration.Configuration.Instance.KioskSession.Browse.EnableSonySweepstakes &&
            (rentalShoppingCart?.TitleItems?.Any(x => x.TitleProduct.Studio.ToLower() == "sony") ?? false);

         // Requires the general sweepstakes flag and at least one title of any studio.
         bool showBraritoMessageView =
            Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoSweepstakes &&
            (rentalShoppingCart?.TitleItems?.Count ?? 0) > 0;

         if (shouldShowSonyMessageView || showBraritoMessageView)
         {
            // Either sweepstakes takes over the rest of this step; the third argument says whether
            // the general sweepstakes applies.
            PersonalizationFunctions.ShowSonySweepstakesConfirmationView(authorizeResult, emailAddress, showBraritoMessageView);
         }
         else
         {
            // A profile with an address skips the prompt. Otherwise the keyboard opens prefilled
            // with whatever address was found, or empty.
            if ((authorizeResult?.HasProfile ?? false) && !string.IsNullOrEmpty(emailAddress))
            {
               ShowEmailReceiptIfNeeded(authorizeResult);
            }
            else
            {
               PromptForEmailAddress(authorizeResult, emailAddress, null);
            }
         }
      }

      /// <summary>
      /// Opens the email keyboard. A changed address is checked by the marketing email confirm; an
      /// explicit not-verified answer or an exception re-prompts with an error. Any other answer
      /// saves the address and moves to sign-ups. An unchanged address, or cancel, goes to
      /// ShowEmailReceiptIfNeeded.
      /// </summary>
      public static void PromptForEmailAddress(IAuthorizeResult authorizeResult, string defaultEmailAddress, string errorMessage = null)
      {
         Action<string> continueCallback = delegate(string enteredEmailAddress)
         {
            // A null authorize result counts as unchanged. Example: the result holds no email and
            // the customer types an address, so the email is confirmed remotely.
            bool isEmailAddressChanged = authorizeResult != null &&
               authorizeResult.Email != enteredEmailAddress;

            LogHelper.Instance.Log(string.Format("Email changed: {0}", isEmailAddressChanged));

            if (isEmailAddressChanged)
            {
               OrchestrationService.ViewShowSafe("please_wait_message_view");

               // The kiosk id falls back to 0 when no store manager is registered.
               ServiceLocator.Instance.GetService<IMarketingServices>().SendEmailConfirm((ServiceLocator.Instance.GetService<Model.IStoreManager>()?.KioskId ?? 0), enteredEmailAddress, Session.Instance?.UserInfo?.AccountNumber, delegate(IEmailConfirmResult emailConfirmResult)
               {
                  try
                  {
                     if (Session.Instance != null)
                     {
                        Session.Instance.EmailConfirmResult = emailConfirmResult;
                     }

                     IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
                     if (rentalShoppingCart != null && emailConfirmResult != null)
                     {
                        rentalShoppingCart.MarketingOptInConfirmationStatus = emailConfirmResult.ConfirmationStatus;
                     }

                     // Only an explicit false re-prompts; a null EmailVerified is treated like a
                     // verified address.
                     if (emailConfirmResult != null && emailConfirmResult.EmailVerified.HasValue &&
                        !emailConfirmResult.EmailVerified.GetValueOrDefault())
                     {
                        LogHelper.Instance.Log(
                           string.Format(
                              "EmailConfirm email verified = {0}. Reprompt for email address.",
                              emailConfirmResult.EmailVerified));

                        OrchestrationService.UnwindToSafe("general_message_view");
                        OrchestrationService.SetCurrentUICulture();

                        // Re-prompts with the entered address kept and the receipt error shown;
                        // this repeats until an address passes or the customer cancels.
                        CheckoutFunctions.PromptForEmailAddress(authorizeResult, enteredEmailAddress, Resources.receipt_email_error);
                     }
                     else
                     {
                        if (Session.Instance?.UserInfo != null)
                        {
                           Session.Instance.UserInfo.Email = enteredEmailAddress;
                        }

                        PromptUserForSignups();
                     }
                  }
                  catch (Exception ex)
                  {
                     LogHelper.Instance.LogException("Exception in EmailConfirm. Reprompt for email address.", ex);

                     OrchestrationService.UnwindToSafe("general_message_view");
                     OrchestrationService.SetCurrentUICulture();

                     CheckoutFunctions.PromptForEmailAddress(authorizeResult, enteredEmailAddress, Resources.receipt_email_error);
                  }
               });
            }
            else
            {
               CheckoutFunctions.ShowEmailReceiptIfNeeded(authorizeResult);
            }
         };

         // Cancel resets the opt-in status to Unknown before the receipt step.
         Action goToBackToSwipeViewAction = delegate()
            {
               IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
               if (rentalShoppingCart != null)
               {
                  rentalShoppingCart.MarketingOptInConfirmationStatus = OptInConfirmationStatus.Unknown;
               }

               CheckoutFunctions.ShowEmailReceiptIfNeeded(authorizeResult);
            };

         ShowCheckOutKeyboardView(defaultEmailAddress, continueCallback, goToBackToSwipeViewAction, errorMessage);
      }

      /// <summary>
      /// Shows the email keyboard with a 64-character limit and email validation. Cancel and
      /// continue share a per-call lock object and flag, so once either has run, later presses on
      /// this view do nothing.
      /// </summary>
      public static void ShowCheckOutKeyboardView(string emailAddress, Action<string> continueCallback, Action cancelCallback, string errorMessage)
      {
         object lockObject = new object();
         bool hasActionExecuted = false;

         OrchestrationService.ViewShow(
            "keyboard_email_receipt_view",
            new KeyboardInfo
            {
               MaxLength = 64,
               KeyboardText = string.IsNullOrEmpty(emailAddress) ? "" : emailAddress,
               IsValidEntry = ValidationServices.IsValidEmailAddress,
               ErrorMessage = errorMessage,
               KeepKeyboardTextOnInitialErrorMessage = true,
               CancelAction = delegate
               {
                  // Guarded by the same lock and flag as the continue handler, so a cancel after a
                  // continue, or a repeated cancel, is ignored.
                  LockHelper.TryLockObject(lockObject,
                     delegate
                     {
                        if (!hasActionExecuted)
                        {
                           hasActionExecuted = true;

                           if (cancelCallback != null)
                           {
                              cancelCallback();
                           }
                        }
                     },
                     "showCheckOutKeyboardView cancel action");
               },
               ContinueAction = delegate(string keyboardText)
               {
                  LockHelper.TryLockObject(lockObject,
                     delegate
                     {
                        if (!hasActionExecuted)
                        {
                           hasActionExecuted = true;

                           if (continueCallback != null)
                           {
                              continueCallback(keyboardText);
                           }
                        }
                     },
                     "showCheckOutKeyboardView continue action");
               }
            });
      }


      /// <summary>
      /// A profile with an email updates the session user and shows the receipt address. Otherwise
      /// an empty session email is filled from the result and the flow goes to the sign-up offers.
      /// </summary>
      public static void ShowEmailReceiptIfNeeded(IAuthorizeResult authorizeResult)
      {
         if ((authorizeResult?.HasProfile ?? false) && !string.IsNullOrEmpty(authorizeResult?.Email))
         {
            if (Session.Instance?.UserInfo != null)
            {
               Session.Instance.UserInfo.Email = authorizeResult.Email;
            }

            PersonalizationFunctions.ShowEmailReceiptAddress(Session.Instance?.UserInfo?.Email);
         }
         else
         {
            if (Session.Instance?.UserInfo != null)
            {
               if (string.IsNullOrEmpty(Session.Instance.UserInfo?.Email))
               {
                  if (!string.IsNullOrEmpty(authorizeResult?.Email))
                  {
                     Session.Instance.UserInfo.Email = authorizeResult.Email;
                  }
               }
            }

            PromptUserForSignups();
         }
      }

      /// <summary>
      /// At most one lead-generation offer is shown, Brarito Plus before AVOD. Neither is shown
      /// when a subscription confirmation is due or a new Brarito Plus customer is about to be
      /// prompted. Those cases go through the Perks sign-up flow instead.
      /// </summary>
      public static void PromptUserForSignups()
      {
         var configuration = Configuration.Configuration.Instance;

         // The AVOD offer counts as available when either the box-art or the no-box-art variant is
         // enabled.
         bool doesAvodLeadGenExist =
            configuration.KioskSession.MarketingGeneral.EnableAvodLeadGenerationOfferWithoutBoxArt ||
            configuration.KioskSession.MarketingGeneral.EnableAvodLeadGenerationOfferWithBoxArt;

         bool doesBraritoPlusLeadGenExist = configuration.KioskSession.MarketingGeneral.EnableBraritoPlusLeadGenerationOffer;
         // Both helper checks run before the branch, and either one being true suppresses both
         // lead-generation offers.
         bool subscriptionSignUpConfirmationViewShown = ShowSubscriptionSignUpConfirmationView();

         bool newBraritoPlusCustomerPromptingForSignups = PromptNewBraritoPlusCustomerForSignups();

         // The BraritoPlus offer is checked before the AVOD offer, and both views continue into
         // ContinueCheckoutFlow.
         if (doesBraritoPlusLeadGenExist && !subscriptionSignUpConfirmationViewShown && !newBraritoPlusCustomerPromptingForSignups)
         {
            OrchestrationService.ViewShow(
               "brarito_plus_lead_generation_offer_view",
               new BraritoPlusLeadGenerationOfferViewParameters
               {
                  EmailAddress = Session.Instance?.UserInfo?.Email,
                  OptInConfirmationStatus = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart?.MarketingOptInConfirmationStatus ?? OptInConfirmationStatus.Unknown,
                  ContinueAction = ContinueCheckoutFlow
               });
         }
         else if (doesAvodLeadGenExist && !subscriptionSignUpConfirmationViewShown && !newBraritoPlusCustomerPromptingForSignups)
         {
            OrchestrationService.ViewShow(
               "avod_lead_generation_offer_view",
               new AvodLeadGenerationOfferViewParameters
               {
                  EmailAddress = Session.Instance?.UserInfo?.Email,
                  OptInConfirmationStatus = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart?.MarketingOptInConfirmationStatus ?? OptInConfirmationStatus.Unknown,
                  ContinueAction = ContinueCheckoutFlow
               });
         }
         else
         {
            IPerksSignupService perksSignupService = ServiceLocator.Instance.GetService<IPerksSignupService>();
            // Both callbacks lead to the same next step, so the sign-up outcome does not change
            // where checkout goes.
            perksSignupService.StartSignupFlow(
               (signupFlowResult) => ShowSubscriptionSignUpConfirmationViewIfNeeded(),
               SignUpFlowContext.TxnFlow,
               (signupFlowResult) => ShowSubscriptionSignUpConfirmationViewIfNeeded());
         }
      }

      /// <summary>
      /// Shows nothing itself. Returns true only when the cart's first subscription item has a
      /// product and the latest card-read authorize result reports SubscriptionTransactionSuccess.
      /// </summary>
      private static bool ShowSubscriptionSignUpConfirmationView()
      {
         var shoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
         IRentalShoppingCart rentalShoppingCart = shoppingCartService?.CurrentRentalShoppingCart;

         ISubscriptionProduct subscriptionProduct = rentalShoppingCart?.SubscriptionItems?.FirstOrDefault()?.SubscriptionProduct;

         if (subscriptionProduct != null)
         {
            IAuthorizeResult mostRecentAuthResult = GetMostRecentCardReadAttemptAuthorizeResult();

            if (mostRecentAuthResult != null)
            {
               return mostRecentAuthResult.SubscriptionTransactionSuccess;
            }
         }
         return false;
      }

      /// <summary>
      /// With a confirmed subscription the confirmation view is shown first; either way the flow
      /// then reaches PromptNewBraritoPlusCustomerForSignupsIfNeeded.
      /// </summary>
      private static void ShowSubscriptionSignUpConfirmationViewIfNeeded()
      {
         if (ShowSubscriptionSignUpConfirmationView())
         {
            OrchestrationService.ViewShow(
               "subscription_sign_up_confirmation_view",
               new SubscriptionSignUpConfirmationViewParameters
               {
                  SubscriptionProduct = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart?.SubscriptionItems?.FirstOrDefault()?.SubscriptionProduct,
                  ContinueAction = PromptNewBraritoPlusCustomerForSignupsIfNeeded
               });
         }
         else
         {
            PromptNewBraritoPlusCustomerForSignupsIfNeeded();
         }
      }

      // Is the customer new in this session with a subscription in the cart, and was the early sign-up not presented?
      private static bool PromptNewBraritoPlusCustomerForSignups()
      {
         // True for a profile created in this session with a Brarito Plus subscription in the
         // cart, when the early sign-up was not presented. A missing browse or sign-up state
         // counts as not presented.
         IRentalShoppingCart rentalShoppingCart =
            ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
         return Session.Instance?.PersonalizationSession?.IsCPNewInThisSession == true &&
                rentalShoppingCart?.HasSubscriptionItem(SubscriptionType.BraritoPlus) == true &&
                Session.Instance?.BrowseState?.SignupFlowState?.WasEarlyIdSignupPresented != true;
      }

      /// <summary>
      /// Runs the upsell sign-up flow for a new BraritoPlus customer; both of its callbacks, and
      /// the no-prompt case, end in ContinueCheckoutFlow.
      /// </summary>
      public static void PromptNewBraritoPlusCustomerForSignupsIfNeeded()
      {
         if (PromptNewBraritoPlusCustomerForSignups())
         {
            IPerksSignupService perksSignupService = ServiceLocator.Instance.GetService<IPerksSignupService>();
            perksSignupService.StartSignupFlow((signupFlowResult) => ContinueCheckoutFlow(), SignUpFlowContext.Upsell, (signupFlowResult) => ContinueCheckoutFlow());
         }
         else
         {
            ContinueCheckoutFlow();
         }
      }

      /// <summary>
      /// Final step of the post-authorize chain. It branches on the vend flag set in
      /// ContinueAfterOfferFlow and cleared on a decline.
      /// </summary>
      private static void ContinueCheckoutFlow()
      {
         bool isVendProcessStarted = Session.Instance?.IsVendProcessStarted ?? false;
         if (isVendProcessStarted)
         {
            // Move on to the VEND process
            OrchestrationService.InvokeFinishVendCallback();
         }
         else
         {
            // The cart session is ended before the rental session is closed and a new one opened.
            EndShoppingCartSession();

            // Now that the transaction is done, close the existing session and start a new session.
            ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("Checkout flow complete.  No vendable products.", true);
         }
      }

      // Seperating the upsell call to keep the funcitonality near the check out process
      // Can be called anywhere after the authorize result.
      public static void SendKioskOptinForMarketingCampaign(KioskOptIntItemType itemType, KioskOptInItemId itemId, string email)
      {
         // Builds one email opt-in item with fixed template and campaign names and sends it with
         // kiosk id 0 as fallback and no callback.
         IMarketingServices marketingServices = ServiceLocator.Instance.GetService<IMarketingServices>();

         IOptInItem item = marketingServices.NewOptInItem();
         item.Item_Type = itemType;
         item.ItemId = (int)itemId;
         item.OptInMethodData = email;
         item.OptInMethodType = OptInMethodType.Email;
         item.TemplateName = "MarketingOptInTemplate";
         item.CampaignName = "MarketingOptInCampaign";

         List<IOptInItem> items = new List<IOptInItem> { item };

         marketingServices?.KioskOptIn(ServiceLocator.Instance.GetService<Rental.Model.IStoreManager>()?.KioskId ?? 0, items, null);
      }

      /// <summary>
      /// Applies local rules to an offline or standalone result. The result is first marked
      /// successful and the shopping cart typed Offline. A failed offline check turns it back into
      /// a failure with that rule's response code for ProcessAuthorizeResult to route.
      /// </summary>
      private static void PrcoessOfflineOrStandAloneAuthorizeResult(IAuthorizeResult authorizeResult)
      {
         // Forced true so a result that passes the local checks proceeds as approved even though
         // no online approval was given.
         authorizeResult.Success = true;

         // Uses the service's current session rather than looking one up by the result's session
         // id.
         IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetCurrentSession();

         if (shoppingSession != null)
         {
            shoppingSession.ShoppingCart?.SetType(ShoppingCartType.Offline);
         }

         string response;

         // Move the checks into CheckOfflineValidations method, since Accertify has asked us not to do "other kinds of checks", so limiting this call
         // to kiosk_offline checks. Will user the result from CheckOfflineValidations if it is not true.
         if (!CheckOfflineValidations(out response))
         {
            authorizeResult.Success = false;
            authorizeResult.Response = response;
            LogHelper.Instance.Log("processing offline validation results.Setting sucees = false; response = " + response);
            return;
         }

         LogHelper.Instance.Log("passed offline validations");
      }

      /// <summary>
      /// Adds one AuthorizationData record with the type, online flag and optional approval and
      /// pickup values; they stay null unless passed, as in the preauth call.
      /// </summary>
      private static void AddEventAuthorization(Guid sessionId, string type, bool online, bool? approved = null, bool? pickupValid = null)
      {
         var analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
         analyticsService?.AddData(new AuthorizationData
         {
            AuthorizationType = type,
            Online = online,
            Approved = approved,
            PickupValid = pickupValid
         });
      }

      /// <summary>
      /// Forwards the profile, account and reference numbers with the session id string to
      /// analytics.
      /// </summary>
      private static void AnalyticsAddAuthAccountInfo(IAuthorizeResult authorizeResult)
      {
         IAnalyticsService analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
         analyticsService?.AddAuthTransactionInfo(authorizeResult.CustomerProfileNumber, authorizeResult.AccountNumber, authorizeResult.ReferenceNumber, authorizeResult.SessionId.ToString());
      }

      /// <summary>
      /// Response codes matched in ProcessPrimaryAuthorizeError and set by CheckOfflineValidations,
      /// plus the please-wait timer name; each value is the same text as its own name.
      /// </summary>
      public class Constants
      {
         public const string CreditCardError = "CreditCardError";
         public const string CustomerDisabled = "CustomerDisabled";
         public const string EnforceAccertify = "EnforceAccertify";
         public const string Declined = "Declined";
         public const string GCDeclined = "GCDeclined";
         public const string GCRentalLimitExceeded = "GCRentalLimitExceeded";
         public const string GCInsufficientBalance = "GCInsufficientBalance";
         public const string NewCustomerOnly = "NewCustomerOnly";
         public const string CodeNotValidAtThisLocation = "CodeNotValidAtThisLocation";
         public const string CodeAlreadyUsed = "CodeAlreadyUsed";
         public const string CodeNotValid = "CodeNotValid";
         public const string AvsFailure = "AvsFailure";
         public const string RentalLimitExceeded = "RentalLimitExceeded";
         public const string GameLimitExceeded = "GameLimitExceeded";
         public const string OfflineGCDeclined = "OfflineGCDeclined";
         public const string OfflineSubscriptionDeclined = "OfflineSubscriptionDeclined";
         public const string OfflineItemsLimitZero = "OfflineItemsLimitZero";
         public const string OfflineGameRentalAndPurchaseLimitZero = "OfflineGameRentalAndPurchaseLimitZero";
         public const string OfflineGameRentalLimitZero = "OfflineGameRentalLimitZero";
         public const string OfflineGamePurchaseLimitZero = "OfflineGamePurchaseLimitZero";
         public const string OfflineGameRentalLimitExceeded = "OfflineGameRentalLimitExceeded";
         public const string OfflineGamePurchaseLimitExceeded = "OfflineGamePurchaseLimitExceeded";
         public const string OfflineItemsLimitExceeded = "OfflineItemsLimitExceeded";
         public const string OfflineSellThruNewRefused = "OfflineSellThruNewRefused";
         public const string NewCustomerRentalLimitExceeded = "NewCustomerRentalLimitExceeded";
         public const string Error = "Error";
         /// <summary>
         /// The key under which the please-wait timer is created, looked up and removed.
         /// </summary>
         public const string PleaseWaitTimer = "PleaseWaitTimer";
         public const string OfflineFallbackDecline = "OfflineFallbackDecline";
         public const string BlockedMobileOrEMVContactless = "BlockedMobileOrEMVContactless";
         public const string CardCPDifferentFromSubCP = "CardCPDifferentFromSubCP";
         public const string SubscriptionNotProcessedDueToAuthFailure = "SubscriptionNotProcessedDueToAuthFailure";
         public const string OfflineSwipeDeclined = "OfflineSwipeDeclined";
      }
   }
}
