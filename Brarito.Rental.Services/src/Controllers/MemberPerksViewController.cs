/*
 * Drives the member perks kiosk view. ConfigureView builds a MemberPerksModel and its logic once
 * per PerksMemberInfo, caches both on that object, and later calls reuse them. It wires routed
 * commands for the info popups, stored promos, offer details and Brarito+ buttons. Adding a stored
 * promo runs a Brarito+ conflict check, then a confirmation view, then either server validation
 * (when the cart has items) or direct selection. Which promo is selected is kept in two places,
 * the IsAdded flags on the model's stored promos and the personalization service, and
 * ClearSelectedPromo resets both before SetSelectedPromo marks one.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Brarito.Core;
using Brarito.KioskEngine;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Session;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.UI;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Models.Inventory;
using Brarito.Rental.UI.Models.ViewParameters;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// All members are static, so per-visit state lives on the MemberPerksModel used as the view's
    /// DataContext and on the PerksMemberInfo passed in.
    /// </summary>
    public class MemberPerksViewController : BaseViewController
    {
        /// <summary>
        /// The name the view is shown by.
        /// </summary>
        public const string ViewName = "member_perks_view";

        /// <summary>
        /// Reads the logic back through the current view model and yields null when there is no
        /// model; ConfigureTTS hands this method to the speech controller as its logic provider.
        /// </summary>
        private static MemberPerksLogic GetPerksLogic()
        {
            var model = GetViewModel<MemberPerksModel>();
            return model?.Logic;
        }

        /// <summary>
        /// Returns at once, without touching the idle timer, when there is no user control. Command
        /// registration, the promo list and the Brarito+ texts happen only when perksInfo carries
        /// no cached model and logic, so a reused model keeps the values from when it was built.
        /// </summary>
        public static void ConfigureView(PerksMemberInfo perksInfo)
        {
            var view = GetViewUserControl();
            if (view == null) return;

            // The idle timer stays stopped while the model is built and restarts only after the
            // DataContext is set.
            StopIdleTimer();
            SetCurrentUICulture();

            MemberPerksModel model;
            MemberPerksLogic logic;
            // Reuse needs both cached objects; if only one is set, both are rebuilt and
            // overwritten on perksInfo.
            if (perksInfo.PerksModel != null && perksInfo.PerksLogic != null)
            {
                model = perksInfo.PerksModel;
                logic = perksInfo.PerksLogic;
            }
            else
            {
                model = new MemberPerksModel
                           {
                               HeaderText = Resources.perks_header_text,
                               PerksButtonText = Resources.perks_perks_btn_text,
                               PromosButtonText = Resources.perks_promos_btn_text,
                               CancelButtonText = Resources.perks_cancel_btn_text.ToUpper(),
                               EmptyPromoListMessage = Resources.perks_promo_empty_list_text,
                               PromosPerPage = 6,
                               IsAdaMode = ApplicationState.IsADAAccessible
                           };

                // Lowercasing makes the match case-insensitive, so "SuperStar" maps to SuperStar;
                // a null TierName becomes null and, like any unlisted name, falls to None.
                var tierName = perksInfo.TierName?.ToLower();
                switch (tierName)
                {
                    case "star":        model.MemberTier = TierType.Star;        break;
                    case "superstar":   model.MemberTier = TierType.SuperStar;   break;
                    case "legend":      model.MemberTier = TierType.Legend;      break;
                    default:            model.MemberTier = TierType.None;        break;
                }

                // The logic is stored on the model so GetPerksLogic can reach it through the view
                // model.
                logic = new MemberPerksLogic(model, perksInfo, new PromoListLogic(model));
                model.Logic = logic;
                // Each popup closure captures this perksInfo, so the popup shows the member's
                // figures from perksInfo rather than anything the view passes in.
                model.InfoButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate(PerksPopupInfo info){MoreInfoPopupCommand_Execute(info, perksInfo);});
                model.InfoButtonText = Resources.perks_info_button_text;

                model.HowPointsWorkButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate(PerksPopupInfo info){HowPointsWorkPopupCommand_Execute(info, perksInfo);});
                model.HowPointsWorkButtonText = Resources.perks_how_points_work_button_text;


                // These closures capture the model built here, so the commands keep acting on it
                // whenever it is reused from the cache.
                model.AddOrRemovePromoCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate(StoredPromoCodeModel obj)
                                                                                                                     {
                                                                                                                         AddOrRemovePromoCommand_Execute(obj, model);
                                                                                                                     });
                model.DetailsCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate (PerksOfferListItemModel obj)
                {
                    DetailsCommand_Execute(obj, model);
                });

                UpdateStoredPromos(model);
                SetBraritoPlusInfo(model);

                // Caching on perksInfo is what lets a later ConfigureView call with the same
                // object skip the rebuild.
                perksInfo.PerksModel = model;
                perksInfo.PerksLogic = logic;
            }

            view.DataContext = model;
            // Runs after the DataContext is set and checks the view again before installing the
            // speech provider.
            ConfigureTTS(model);
            StartIdleTimer();
        }

        private static void MoreInfoPopupCommand_Execute(PerksPopupInfo info, PerksMemberInfo perksInfo)
        {
            var PopupInfo = new PerksPopupInfo
                            {
                                Points = perksInfo.Points,
                                YearRentals = perksInfo.YearRentals,
                                TierName = perksInfo.TierName
                            };

            // NOTE: info param ignored at this time.
            OrchestrationService.ViewShow("member_perks_popup_view", PopupInfo);
        }

        private static void HowPointsWorkPopupCommand_Execute(PerksPopupInfo info, PerksMemberInfo perksInfo)
        {
            OrchestrationService.ViewShow("perks_signup_info_popup_view");
        }

        private static void UpdateStoredPromos(MemberPerksModel model)
        {
            // The session may be null and is passed on as is. The promo name is empty when there
            // is no cart and null when the cart has no promotion.
            var session = Session.Session.Instance?.PersonalizationSession;
            var promo = string.Empty;
            if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
            {
                promo = RentalShoppingCartService.CurrentRentalShoppingCart.Promotion?.Name;
            }
            var selectedPromo = PromoListLogic.CreateOfferListItemModels(model, session, promo, '*', true, false);
            // The two flags are always opposite: the list shows with one or more items, and the
            // empty message shows with zero.
            model.IsPromoCodeListVisible = selectedPromo.Count > 0;
            model.IsEmptyPromoListMessageVisible = selectedPromo.Count == 0;

            model.PromosPerPage = 6;
            // The page is looked up after PromosPerPage is set, so the selected promo's page is
            // counted at six per page.
            model.CurrentPageNumber = PromoListLogic.FindPageOfSelectedPromo(model);
        }

        /// <summary>
        /// Acts as a toggle. An item not yet added goes through the Brarito+ check. An added item
        /// is removed only when a cart exists; otherwise the press just records analytics and hides
        /// the message. The message is hidden first so an earlier add or remove message doesn't
        /// linger.
        /// </summary>
        private static void AddOrRemovePromoCommand_Execute(StoredPromoCodeModel promoCodeModel, MemberPerksModel model)
        {
            promoCodeModel.Logic.AddRemovePromoButtonPressedAnalytics(promoCodeModel);

            ProcessWPFHit();
            model.ShowPromoListMessage = false;

            if (promoCodeModel.IsAdded == false)
            {
                ValidateStoredPromoWillNotConflictWithBraritoPlusBenefit(promoCodeModel, model);
            }
            else if (RentalShoppingCartService?.CurrentRentalShoppingCart != null)
            {
                // Removing the promo also clears the cart's loyalty points to be earned before the
                // item is unflagged and the removal message is shown.
                RentalShoppingCartService?.CurrentRentalShoppingCart.ClearPromoCode();
                RentalShoppingCartService?.CurrentRentalShoppingCart.ClearLoyaltyPointsToBeEarned();
                promoCodeModel.IsAdded = false;
                model.ShowPromoListMessage = true;
                model.PromoListMessage = string.Format(Resources.perks_promo_remove_message, promoCodeModel.MaskedPromoCode);
            }
        }

        /// <summary>
        /// Which callback runs is decided by BraritoPlusFunctions. The second leaves the current
        /// view through ViewGoBackSafe and then opens the confirmation; the third opens the
        /// confirmation without navigating back.
        /// </summary>
        private static void ValidateStoredPromoWillNotConflictWithBraritoPlusBenefit(StoredPromoCodeModel promoCodeModel, MemberPerksModel model)
        {
            BraritoPlusFunctions.ValidatePromoWillNotConflictWithBraritoPlusBenefit(
                // Promo conflicts with Brarito+ benefit
                () =>
                {
                    OrchestrationService.ViewGoBackSafe("MemberPerksView DeclinedStoredPromo because of Brarito+ conflict.");
                },
                () =>
                {
                    OrchestrationService.ViewGoBackSafe("MemberPerksView StoredPromoSelected");
                    ConfirmPromo(promoCodeModel, model);
                },
                () => ConfirmPromo(promoCodeModel, model)
            );
        }

        /// <summary>
        /// The confirmation view gets an apply action that ignores its string argument and uses the
        /// captured promo model.
        /// </summary>
        private static void ConfirmPromo(StoredPromoCodeModel promoCodeModel, MemberPerksModel model)
        {
            var Info = new PromoConfirmationInfo();
            Info.promoCodeModel = promoCodeModel;
            Info.ApplyPromoCodeAction = delegate (string p)
            {
                // With no cart or no item list, the lifted comparison null > 0 is false, so
                // control takes the else branch.
                if (RentalShoppingCartService?.CurrentRentalShoppingCart?.Items?.Count > 0)
                {
                    ValidatePromoCode(promoCodeModel, model);
                }
                else
                {
                    // With an empty cart the promo is not validated against the server: any cart
                    // promo is cleared and the stored promo is marked selected locally.
                    RentalShoppingCartService?.CurrentRentalShoppingCart?.ClearPromoCode();
                    SetSelectedPromo(promoCodeModel, model);
                }
            };
            // Cancelling leaves the model, the cart and the personalization selection as they
            // were.
            Info.CancelAction = delegate () { };
            OrchestrationService.ViewShow("promo_confirmation_view", Info);
        }

        private static void DetailsCommand_Execute(PerksOfferListItemModel perksOfferModel, MemberPerksModel model)
        {
            // Only an exact, case-sensitive "Active" status opens the details view; any other
            // offer status makes the press do nothing.
            if (perksOfferModel.OfferStatus == "Active")
            {
                OrchestrationService.ViewShow("perks_offer_details_view", perksOfferModel );
            }
        }

        /// <summary>
        /// Both callbacks unwind the view stack back to member_perks_view before changing promo
        /// state, which closes the confirmation and any views opened during validation.
        /// </summary>
        private static void ValidatePromoCode(StoredPromoCodeModel promoCodeModel, MemberPerksModel model)
        {
            LogHelper.Instance.Log("calling ValidatePromoCode from MemberPerksView.");

            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            Action<Model.Promotion.IPromoCodeValidationResult> onComplete = delegate (Model.Promotion.IPromoCodeValidationResult result)
            {
                viewService.UnwindToSafe("member_perks_view", false, "MemberPerksView:get_promo_code (on_complete)");
                // On success, this promo becomes the single selected one.
                SetSelectedPromo(promoCodeModel, model);
            };

            Action<Model.Promotion.IPromoCodeValidationResult> onError = delegate (Model.Promotion.IPromoCodeValidationResult result)
            {
                viewService.UnwindToSafe("member_perks_view", false, "MemberPerksView:get_promo_code (on_error)");

                // On failure, the selection is cleared only when the cart ends up without a
                // promotion, so an existing cart promo stays reflected in the list.
                if ((RentalShoppingCartService?.CurrentRentalShoppingCart).Promotion == null)
                    ClearSelectedPromo(model);
            };

            PromotionFunctions.ValidatePromoCode(promoCodeModel.PromoCode, onComplete, onError);
        }

        /// <summary>
        /// Clearing first makes this promo the only StoredPromoCodes entry flagged as added. The
        /// personalization service then records its code as the selected promo.
        /// </summary>
        private static void SetSelectedPromo(StoredPromoCodeModel promoCodeModel, MemberPerksModel model)
        {
            ClearSelectedPromo(model);
            promoCodeModel.IsAdded = true;
            model.ShowPromoListMessage = true;
            model.PromoListMessage = string.Format(Resources.perks_promo_add_message, promoCodeModel.MaskedPromoCode);

            var personalization = ServiceLocator.Instance.GetService<IPersonalizationService>();
            personalization?.SetSelectedPromo(promoCodeModel.PromoCode);
        }

        private static void ClearSelectedPromo(MemberPerksModel model)
        {
            // Entries of any other type in StoredPromoCodes are skipped and keep their state.
            foreach (var promoCode in model.StoredPromoCodes)
            {
                if (promoCode is StoredPromoCodeModel)
                {
                    ((StoredPromoCodeModel) promoCode).IsAdded = false;
                }
            }
            var personalization = ServiceLocator.Instance.GetService<IPersonalizationService>();
            personalization?.ClearSelectedPromo();
        }

        public static void ClosingView(PerksMemberInfo perksInfo)
        {
        }

        /// <summary>
        /// The provider is installed only when the TTS service exists, is enabled and a view is
        /// present; otherwise ProcessGetSpeechControl is left unchanged. Passing GetPerksLogic as a
        /// method means the logic is looked up each time the speech control is requested.
        /// </summary>
        private static void ConfigureTTS(MemberPerksModel PerksModel)
        {
            var TTS = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            var view = GetViewUserControl();
            if ((TTS != null) && (TTS.TTSEnabled) && (view != null))
            {
                PerksModel.ProcessGetSpeechControl =
                    () => BaseTTSController<MemberPerksTTSController, MemberPerksLogic>.GetSpeechControl(GetPerksLogic);
            }
        }

        // Brarito+

        private static bool EnableBraritoPlusRedemption => Configuration.Configuration.Instance.KioskSession.MarketingGeneral.EnableBraritoPlusRedemption;
        /// <summary>
        /// Null when there is no session instance or personalization session; every caller below
        /// reads it with null-conditionals.
        /// </summary>
        private static IBraritoPlusSession BraritoPlusSession => Session.Session.Instance?.PersonalizationSession?.BraritoPlusSession ?? null;

        /// <summary>
        /// Browse state is set to the Brarito+ filter, alphabetical sort, DVD titles and page 1
        /// before the browse view is shown with freshly built parameters. The Brarito+ warnings
        /// come after navigation.
        /// </summary>
        private static void SeeBraritoPlusMoviesButtonCommand_Execute()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("MemberPerksViewSeeBraritoPlusMovies");
            Session.Session.Instance.BrowseState.BrowseMode = BrowseViewFilter.BraritoPlus;
            Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.Alpha;
            Session.Session.Instance.BrowseState.TitleType = TitleType.DVD;
            Session.Session.Instance.BrowseState.PageNumber = 1;
            OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
            BrowseFunctions.ShowBraritoPlusBrowseWarnings();
        }

        /// <summary>
        /// Records the press and opens the Brarito+ help content.
        /// </summary>
        private static void TermsButtonCommand_Execute()
        {
            ProcessWPFHit();
            AnalyticsService?.AddButtonPressEvent("MemberPerksViewTerms");
            HelpViewController.ShowBraritoPlus();
        }

        private static void SetBraritoPlusInfo(MemberPerksModel model)
        {
            // The Brarito+ tab appears only when redemption is switched on in configuration and
            // the member has an active subscription. Without a session, tier falls back to Tier1
            // and the extra-night flag to false, so the texts below still format.
            var enabled = (EnableBraritoPlusRedemption && BraritoPlusSession?.HasActiveSubscription == true);
            // With no session or plan info, the tier falls back to Tier1 and the extra-night flag
            // to false. renewsDate stays null without an end date, and the plan text then ends up
            // empty.
            var tier = BraritoPlusSession?.BraritoPlusPlanInfo?.SubscriptionTier ?? BraritoPlusSubscriptionTier.Tier1;
            var earnPointsForOneExtraNight = BraritoPlusSession?.BraritoPlusPlanInfo?.IsEarnPointsFor1ExtraNightAvailable ?? false;
            var renewsDate = (BraritoPlusSession?.BraritoPlusPlanInfo?.SubscriptionEndDate != null) ? BraritoPlusSession.BraritoPlusPlanInfo.SubscriptionEndDate.Value.ToShortDateString() : null;

            if (enabled)
            {
                // When enabled, the Brarito+ tab opens selected; when not, the existing tab
                // selection flags are left untouched.
                model.PerksSelected = false;
                model.BraritoPlusSelected = true;
                model.PromosSelected = false;
            }
            // Three tab columns with the Brarito+ tab, two without it. This must stay in step with
            // the button visibility below.
            model.TabButtonsColumns = (enabled ? 3 : 2);
            model.BraritoPlusButtonVisibility = (enabled ? Visibility.Visible : Visibility.Collapsed);
            model.BraritoPlusButtonText = Resources.perks_brarito_plus_btn_text;
            // Only Tier1 and Tier2 have plan panels; any other tier value collapses both.
            model.BraritoPlusPlanId1Visibility = (tier == BraritoPlusSubscriptionTier.Tier1 ? Visibility.Visible : Visibility.Collapsed);
            model.BraritoPlusPlanId2Visibility = (tier == BraritoPlusSubscriptionTier.Tier2 ? Visibility.Visible : Visibility.Collapsed);
            model.BraritoPlusFreeMonthlyText = (tier == BraritoPlusSubscriptionTier.Tier2 ? Resources.brarito_plus_free_1night_text : Resources.brarito_plus_free_monthly_text);
            // Tier2 shows a yearly count, for example 5 free one-night rentals available gives 24
            // - 5 = 19 in the year text. Other tiers show the month text with ready-to-use or
            // used, depending on IsFreeOneNightRentalAvailable.
            model.BraritoPlusFreeThisMonthText = (tier == BraritoPlusSubscriptionTier.Tier2 ? string.Format(Resources.brarito_plus_this_year_text, 24 - BraritoPlusFunctions.NumberOfFreeOneNightRentalsAvailable) : string.Format(Resources.brarito_plus_this_month_text, (BraritoPlusFunctions.IsFreeOneNightRentalAvailable ? Resources.brarito_plus_ready_to_use_text : Resources.brarito_plus_used_text)));
            model.BraritoPlusSeeMoviesText = Resources.brarito_plus_see_movies_text;
            model.BraritoPlusChooseText = Resources.brarito_plus_choose_text;
            model.BraritoPlusExtendedText = Resources.brarito_plus_extended_text;
            model.BraritoPlusKeepText = Resources.brarito_plus_keep_text;
            model.BraritoPlusExtraNightText = Resources.brarito_plus_extra_night_text;
            model.BraritoPlusExtraThisMonthText = string.Format(Resources.brarito_plus_this_month_text, (earnPointsForOneExtraNight ? Resources.brarito_plus_ready_to_use_text : Resources.brarito_plus_used_text));
            model.BraritoPlusNeedAnotherText = Resources.brarito_plus_need_another_text;
            model.BraritoPlusAwardedText = Resources.brarito_plus_awarded_text;
            // A missing status counts as Active and gets the renews wording; any other status gets
            // the ends wording. For example, an Active Tier2 plan with an end date formats the
            // tier 2 renews text with the short date.
            switch (BraritoPlusSession?.BraritoPlusPlanInfo?.SubscriptionStatus ?? Brarito.Rental.Model.Personalization.SubscriptionPlanStatus.Active)
            {
                case Brarito.Rental.Model.Personalization.SubscriptionPlanStatus.Active:
                    model.BraritoPlusPlanRenewsText = renewsDate != null ? string.Format((tier == BraritoPlusSubscriptionTier.Tier2 ? Resources.brarito_plus_tier2_plan_renews_text : Resources.brarito_plus_tier1_plan_renews_text), renewsDate) : string.Empty;
                    break;
                default:
                    model.BraritoPlusPlanRenewsText = renewsDate != null ? string.Format((tier == BraritoPlusSubscriptionTier.Tier2 ? Resources.brarito_plus_tier2_plan_ends_text : Resources.brarito_plus_tier1_plan_ends_text), renewsDate) : string.Empty;
                    break;
            }
            // Legal text appears only for Tier2; other tiers get an empty string.
            model.BraritoPlusLegalText = (tier == BraritoPlusSubscriptionTier.Tier2 ? Resources.brarito_plus_legal_text : string.Empty);
            model.BraritoPlusTermsText = Resources.brarito_plus_terms_text;
            // These commands are registered each time the model is built, alongside the other
            // commands in ConfigureView.
            model.SeeBraritoPlusMoviesButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), SeeBraritoPlusMoviesButtonCommand_Execute);
            model.TermsButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), TermsButtonCommand_Execute);
        }
    }
}
