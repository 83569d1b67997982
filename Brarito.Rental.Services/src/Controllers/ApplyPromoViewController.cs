/*
 * Runs the screen where a stored promo is added or removed, or a new code is typed in.
 * ConfigureApplyPromoView fills a view model, reusing one from the control's DataContext if
 * present. It wires each command to a handler here and builds the paged promo list through
 * PromoListLogic. Adding an ordinary promo passes the BraritoPlusFunctions conflict check and then
 * ends in the caller's ApplyPromoCodeAction, through either a confirmation view or the keyboard
 * view. The IsBraritoPlusPromo free night is added or cleared through BraritoPlusFunctions
 * instead. Speech is attached only when the text-to-speech service is enabled.
 */
using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Views;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.Controllers
{
    public class ApplyPromoViewController : BaseViewController
    {
        /// <summary>
        /// Configures & Shows Apply Promo View
        /// </summary>
        public static void ConfigureApplyPromoView(ApplyPromoInfo info)
        {
            // No idle timer in this view
            StopIdleTimer();

            // Returning here leaves the idle timer stopped, because the StartIdleTimer call at the
            // end is never reached.
            var userControl = GetViewUserControl();
            if (userControl == null)
                return;

            // When the control's existing view model is reused, this pass overwrites its texts and
            // commands but keeps any other state it already holds.
            var viewModel = GetViewModel() ?? new ApplyPromoViewModel();

            OrchestrationService.SetCurrentUICulture();
            viewModel.CancelButtonText = Resources.perks_cancel_btn_text;
            viewModel.EnterPromoButtonText = Resources.apply_promo_enter_promo_button_text;
            viewModel.EnterPromoMessage = Resources.apply_promo_enter_promo_message;
            viewModel.TitleText = Resources.apply_promo_title;
            viewModel.TopMessage = Resources.apply_promo_message_text;

            PromoListLogic promoListLogic = new PromoListLogic(viewModel);
            viewModel.PromoLogic = promoListLogic;

            // Commands
            viewModel.CancelCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), 
                CancelCommand_Execute);
            // The enter and add/remove handlers capture info.ApplyPromoCodeAction here, so the
            // action given at configuration is the one that later presses use.
            viewModel.EnterPromoCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), 
                () => EnterPromoCommand_Execute(info.ApplyPromoCodeAction));
            viewModel.NextPagePressedCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), 
                promoListLogic.AddNextPagePressedAnalytics);
            viewModel.PreviousPagePressedCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), 
                promoListLogic.AddPreviousPagePressedAnalytics);
            viewModel.PageNumberPressedCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), 
                promoListLogic.AddPageNumberPressedAnalytics);
            viewModel.AddOrRemovePromoCommand = DynamicRouting.RegisterRoutedCommand<StoredPromoCodeModel>(new DynamicRoutedCommand(), 
                obj => AddOrRemovePromoCommand_Execute(obj, info.ApplyPromoCodeAction));
            viewModel.OnLoadedCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => { });
            UpdateOfferList(viewModel);

            // Number of promos shown on each page (number of PromoListItems)
            viewModel.PromosPerPage = 3;
            // The offer list is built and the page size is set before this lookup receives the
            // view model.
            viewModel.CurrentPageNumber = PromoListLogic.FindPageOfSelectedPromo(viewModel);

            // Bind the view model to the view
            userControl.DataContext = viewModel;

            // Setup TTS
            ConfigureTTS(viewModel);

            // Start the idle timer
            StartIdleTimer();
        }

        private static void CancelCommand_Execute()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("ApplyPromoCancel");
            OrchestrationService.ViewGoBackSafe("ApplyPromoView cancel");
        }

        internal static void LeaveApplyPromoView()
        {
        }

        private static void UpdateOfferList(ApplyPromoViewModel viewModel)
        {
            IPersonalizationSession personalizationSession = Services.Session.Session.Instance?.PersonalizationSession;
            string selectedPromoName = string.Empty;
            // The session and the cart may both be absent. Without a cart the selected name stays
            // empty, and a cart with no promotion gives null.
            if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
            {
                selectedPromoName = RentalShoppingCartService.CurrentRentalShoppingCart.Promotion?.Name;
            }

            PromoListLogic.CreateOfferListItemModels(viewModel,
                                                     personalizationSession,
                                                     selectedPromoName,
                                                     'X',
                                                     false,
                                                     Brarito.Rental.Services.Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption);
        }

        /// <summary>
        /// Toggles a stored promo: adds it when not added, otherwise removes it. The Brarito+ perk
        /// takes its own path both ways.
        /// </summary>
        private static void AddOrRemovePromoCommand_Execute(StoredPromoCodeModel model, Action<string> applyPromoAction)
        {
            ProcessWPFHit();
            // Analytics are recorded through the model's own logic before a branch is chosen, so
            // every press is logged whichever branch runs.
            model.Logic.AddRemovePromoButtonPressedAnalytics(model);

            // Four cases: a new IsBraritoPlusPromo model adds the free night, and any other new
            // promo goes through the conflict check first. An added IsBraritoPlusPromo model
            // clears the perk and unwinds, and any other added promo clears the cart's promo and
            // goes back one view.
            if (!model.IsAdded)
            {
                if (model?.IsBraritoPlusPromo == true)
                {
                    AddBraritoPlusFreeOneNightRentalDiscount();
                }
                else
                {
                    // A non-Brarito+ promo is applied only after the conflict check with the
                    // Brarito+ benefit passes.
                    ValidateStoredPromoWillNotConflictWithBraritoPlusBenefit(model, applyPromoAction);
                }
            }
            else
            {
                if (model?.IsBraritoPlusPromo == true)
                {
                    ClearBraritoPlusDiscount(model);
                }
                else
                {
                    // clear and go back to this view
                    if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
                    {
                        // Loyalty points to be earned are cleared together with the promo code,
                        // and the go back below runs even when no cart exists.
                        RentalShoppingCartService?.CurrentRentalShoppingCart.ClearPromoCode();
                        RentalShoppingCartService?.CurrentRentalShoppingCart.ClearLoyaltyPointsToBeEarned();
                    }
                    OrchestrationService.ViewGoBackSafe("ApplyPromoView AddOrRemovePromoSelected");
                }
            }
        }

        private static void ValidateStoredPromoWillNotConflictWithBraritoPlusBenefit(StoredPromoCodeModel model, Action<string> applyPromoAction)
        {
            // Only the continue-despite-conflict path goes back one view before ConfirmPromo. The
            // no-conflict path shows the confirmation straight away, and declining only goes back.
            BraritoPlusFunctions.ValidatePromoWillNotConflictWithBraritoPlusBenefit(
                cancelAction: () => OrchestrationService.ViewGoBackSafe("ApplyPromoView DeclinedStoredPromo because of Brarito+ conflict."),
                continueInSpiteOfConflictAction: () =>
                {
                    OrchestrationService.ViewGoBackSafe("ApplyPromoView StoredPromoSelected");
                    ConfirmPromo(model, applyPromoAction);
                },
                noConflictContinue: () => ConfirmPromo(model, applyPromoAction)
                );
        }

        private static void ConfirmPromo(StoredPromoCodeModel model, Action<string> applyPromoAction)
        {
            PromoConfirmationInfo info = new PromoConfirmationInfo();
            info.promoCodeModel = model;
            // Wraps the caller's action so that the code p is applied only after a go back from
            // the current view.
            info.ApplyPromoCodeAction = (p) =>
            {
                OrchestrationService.ViewGoBackSafe("ApplyPromoView AddOrRemovePromoSelected");
                applyPromoAction(p);
            };
            // We don't care if this times out or Cancel is pressed
            info.CancelAction = () => { };

            // Nothing else runs after this call, so whether the promo is applied depends only on
            // the confirmation view invoking ApplyPromoCodeAction.
            OrchestrationService.ViewShow("promo_confirmation_view", info);
        }

        /// <summary>
        /// Clears the free night only when the model is a Brarito+ promo, then unwinds to and
        /// including the shopping cart view.
        /// </summary>
        private static void ClearBraritoPlusDiscount(StoredPromoCodeModel model)
        {
            // A null model counts as false. From AddOrRemovePromoCommand_Execute this is reached
            // only when IsBraritoPlusPromo is true, so there the free night is always cleared and
            // the free-night context text is used.
            bool isFreeOneNightRental = model?.IsBraritoPlusPromo ?? false;

            if (isFreeOneNightRental)
            {
                BraritoPlusFunctions.ClearFreeOneNightRental();
            }

            OrchestrationService.UnwindToSafe(
                unwindToViewName: "shopping_cart_view",
                discard: true,
                             context: isFreeOneNightRental ? 
                                      "ApplyPromoView Removed Brarito+ Free 1 night rental discount" : 
                                      "ApplyPromoView Removed Brarito+ purchase discount");
        }

        /// <summary>
        /// Applies the free night to the item BraritoPlusFunctions picks as best eligible. With no
        /// eligible item, the failure is logged and a popup is shown.
        /// </summary>
        private static void AddBraritoPlusFreeOneNightRentalDiscount()
        {
            // BraritoPlusFunctions decides which cart item is eligible; this method only handles
            // the no-item case and passes the item on.
            IRentalShoppingCartTitleItem rentalItem = BraritoPlusFunctions.GetBestFreeOneNightRentalEligibleItem();
            if (rentalItem == null)
            {
                string failReason = "ApplyPromoView failed to add Brarito+ Free 1 night rental discount.  No eligible items in cart.";
                LogHelper.Instance.Log(failReason, Array.Empty<object>());
                // One go-back action serves continue, timeout and back on the popup, so every way
                // out of it returns one view with the failure text as context.
                Action goBackSafe = () => OrchestrationService.ViewGoBackSafe(failReason);
                MessagePopupViewController.ShowMissingBraritoPlusRentalItemMessage(continueAction: goBackSafe, timeOutAction: goBackSafe, backAction: goBackSafe);
                return;
            }

            // On success the flow unwinds to shopping_cart_view, the same target that
            // ClearBraritoPlusDiscount uses.
            BraritoPlusFunctions.ValidateAndSetFreeOneNightRental(
                bestFreeOneNightRentalEligibleItem: rentalItem, 
                showConfirmationMessage: true, 
                afterSuccessUnwindToViewName: "shopping_cart_view");
        }

        /// <summary>
        /// Shows the promo keyboard (up to 31 characters, checked by IsValidPromoCode), but only
        /// after the Brarito+ conflict check.
        /// </summary>
        private static void EnterPromoCommand_Execute(Action<string> applyPromoAction)
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("ApplyPromoEnterPromo");

            // Kept as a delegate so both success paths of the conflict check below can open the
            // keyboard; on the conflict path a go back precedes it.
            Action showEnterPromoCodeKeyboardScreen = () =>
            {
                // The typed code goes straight to the caller's action as ContinueAction, with none
                // of the confirmation view that stored promos get.
                OrchestrationService.ViewShow("keyboard_promo_view", new KeyboardInfo
                {
                    MaxLength = 31,
                    KeyboardText = "",
                    IsValidEntry = ValidationServices.IsValidPromoCode,
                    CancelAction = () => { OrchestrationService.ViewGoBack("ApplyPromoView EnterPromo cancel"); },
                    ContinueAction = applyPromoAction
                });
            };

            BraritoPlusFunctions.ValidatePromoWillNotConflictWithBraritoPlusBenefit(
                cancelAction: () => OrchestrationService.ViewGoBackSafe("ApplyPromoView DeclinedEnterPromo because of Brarito+ conflict."),
                continueInSpiteOfConflictAction: () =>
                {
                    OrchestrationService.ViewGoBackSafe("ApplyPromoView EnterPromoSelected");
                    showEnterPromoCodeKeyboardScreen();
                },
                noConflictContinue: showEnterPromoCodeKeyboardScreen
                );
        }

        #region TextToSpeech
        private static void ConfigureTTS(ApplyPromoViewModel viewModel)
        {
            var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            // When the service is missing or TTS is disabled, OnGetSpeechControl is left as it
            // was, so a reused view model keeps any earlier delegate.
            if (ttsService != null && ttsService.TTSEnabled)
            {
                viewModel.OnGetSpeechControl = () =>
                {
                    // Passes GetViewModel itself, so the view model is looked up from the
                    // control's DataContext when the speech control is built, not when TTS is
                    // configured.
                    return ApplyPromoViewTextToSpeech.GetSpeechControl(GetViewModel);
                };
            }
        }

        private static ApplyPromoViewModel GetViewModel()
        {
            var userControl = GetViewUserControl();
            if (userControl != null)
            {
                // Returns null when there is no control or its DataContext is not an
                // ApplyPromoViewModel; ConfigureApplyPromoView then creates a new one.
                return userControl.DataContext as ApplyPromoViewModel;
            }
            return null;
        }
        #endregion
    }
}
