/*
 * Builds the kiosk screen that shows one to three customer offers and wires its buttons, speech
 * and timeout. ConfigureView stores the caller's continue and cancel callbacks in static fields,
 * creates the view model and its routed commands, and fills it through PopulateModelText. That
 * step numbers the legal footnotes with GetLegalTextStrings, then calls PopulateOfferInfo, which
 * sends each offer to a builder chosen by its segment and scope. ConfigureView then attaches a
 * speech factory, binds the model and starts a named timeout timer. The button handlers log
 * analytics, navigate back and call the stored callback, and LeaveView removes the timer by the
 * same name.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;


namespace Brarito.Rental.Services.Controllers
{
  /// <summary>
  /// All state is static, so a second ConfigureView call replaces the callbacks of the first; only
  /// the latest configured view is served by the handlers.
  /// </summary>
  public class PresentOffersViewController : BaseViewController
  {
    /// <summary>
    /// Set by ConfigureView and invoked by ContinueButtonClickedAction with the offer the user
    /// picked.
    /// </summary>
    private static Action<CustomerOffer> _continueAction;
    /// <summary>
    /// Set by ConfigureView and invoked by CancelButtonClickedAction after navigating back.
    /// </summary>
    private static Action _cancelAction;
    /// <summary>
    /// CreateTimer and LeaveView both spell out this same text; the three must stay equal or
    /// RemoveTimer will not find the timer that was started.
    /// </summary>
    private const string _viewTimerName = "PresentOffersViewTimer";

    /// <summary>
    /// Callbacks are stored before the view lookup, so they are replaced even when no view control
    /// exists and the method returns without building a model or starting a timer.
    /// </summary>
    public static void ConfigureView(PresentOffersViewInfo parameters)
    {
      _cancelAction = parameters.CancelAction;
      _continueAction = parameters.ContinueAction;
      FrameworkElement viewUserControl = GetViewUserControl();
      if (viewUserControl == null)
        return;
      // Runs before any Resources text is read below, so the strings put into the model come from
      // the culture set here.
      OrchestrationService.SetCurrentUICulture();
      PresentOffersViewModel viewModel = new PresentOffersViewModel();
      // The cancel command takes no parameter and passes null as its can-execute function; every
      // offer tile reuses this same command instance.
      viewModel.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), (Action) (() => PresentOffersViewController.CancelButtonClickedAction()), (Func<bool>) null);
      // One typed continue command is shared by every offer tile; each tile passes its own
      // CustomerOffer as the command parameter, and that offer reaches
      // ContinueButtonClickedAction.
      DynamicRoutedCommand routedCommand = DynamicRouting.RegisterRoutedCommand<CustomerOffer>(new DynamicRoutedCommand(), (Action<CustomerOffer>) (o => PresentOffersViewController.ContinueButtonClickedAction(o)), (Predicate<object>) null);
      PresentOffersViewController.PopulateModelText(viewModel, parameters, routedCommand);
      // This only attaches a factory; speech text is built later, when the part refreshes, from
      // the Offers collection that PopulateModelText has filled by then.
      PresentOffersViewController.ConfigureTTS(viewModel);
      viewUserControl.DataContext = (object) viewModel;
      ITextToSpeechService service = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      // The timeout is 90000 ms when a speech service exists and is enabled, otherwise 25000 ms;
      // the same value goes into both int? arguments of CreateTimer.
      int num = service != null && service.TTSEnabled ? 90000 : 25000;
      // With no timer service registered, or a null timer returned, the null-conditionals skip
      // Start and the view has no timeout.
      ServiceLocator.Instance.GetService<ITimerService>()?.CreateTimer("PresentOffersViewTimer", new int?(num), new int?(num), (TimerCallback) (state =>
      {
        LogHelper.Instance.Log("present_offers_view_timer executed");
        // The timeout callback comes from the captured parameters, not from a static field, so it
        // stays tied to this configuration.
        parameters.TimeoutAction();
      }))?.Start();
    }

    /// <summary>
    /// Order: record analytics, leave the view, then hand the chosen offer to the caller. The
    /// analytics code uses PromotionCode and falls back to OfferDiscountCode when that is null.
    /// </summary>
    private static void ContinueButtonClickedAction(CustomerOffer o)
    {
      BaseViewController.AnalyticsService?.AddButtonPressEvent("PresentOffersContinue")?.AddData((IAnalyticsData) new OfferData(o.DiscountType.ToString(), o.PromotionCode ?? o.OfferDiscountCode, new Decimal?(o.Amount)));
      OrchestrationService.ViewGoBackSafe("PresentOffersView_OfferSelected", false);
      PresentOffersViewController._continueAction(o);
    }

    /// <summary>
    /// Same order as the continue path: analytics, navigate back, then the stored cancel callback.
    /// </summary>
    private static void CancelButtonClickedAction()
    {
      BaseViewController.AnalyticsService?.AddButtonPressEvent("PresentOffersCancel");
      OrchestrationService.ViewGoBackSafe("PresentOffersView_NoThanks", false);
      PresentOffersViewController._cancelAction();
    }

    /// <summary>
    /// Sets shared layout from the offer count and first offer, then footnotes and expiry, and
    /// finally builds the per-offer tiles. The list must not be empty: with zero offers
    /// customerOffer is null, so the expiry branch below calls First on an empty list.
    /// </summary>
    private static void PopulateModelText(
      PresentOffersViewModel viewModel,
      PresentOffersViewInfo parameters,
      DynamicRoutedCommand continueCommand)
    {
      viewModel.CancelButtonText = Resources.no_thanks_button;
      CustomerOffer customerOffer = parameters.CustomerOffers.FirstOrDefault<CustomerOffer>();
      viewModel.MessageVisibility = Visibility.Collapsed;
      // Several offers get the header banner, the screen-level cancel button and a 576 area
      // height; one offer hides both and picks a height from its type.
      if (parameters.CustomerOffers.Count > 1)
      {
        viewModel.CancelButtonVisibility = Visibility.Visible;
        viewModel.ExpirationVisibility = Visibility.Collapsed;
        viewModel.MultiChoiceBannerText = Resources.offer_choice_header_text;
        viewModel.BannerVisibility = Visibility.Visible;
        viewModel.SingleOfferVisibility = Visibility.Collapsed;
        viewModel.OfferAreaHeight = 576.0;
      }
      else
      {
        viewModel.SingleOfferVisibility = Visibility.Visible;
        viewModel.CancelButtonVisibility = Visibility.Collapsed;
        viewModel.BannerVisibility = Visibility.Collapsed;
        // Perks-equivalent is tested before scope, so a perks-equivalent in-cart offer gets 640,
        // not 680; any other single offer gets 604.
        if (customerOffer != null && customerOffer.CustomerSegmentType == CustomerSegmentType.PerksEquivalentOffer)
          viewModel.OfferAreaHeight = 640.0;
        else if (customerOffer != null && customerOffer.OfferScopeType == OfferScopeType.InCart)
          viewModel.OfferAreaHeight = 680.0;
        else
          viewModel.OfferAreaHeight = 604.0;
      }
      // One entry per distinct legal text type, keyed by type and carrying a 1-based order and a
      // matching run of asterisks.
      Dictionary<LegalTextType, PresentOffersViewController.LegalText> legalTextStrings = PresentOffersViewController.GetLegalTextStrings(parameters);
      // All optional lines are hidden here before the loop shows the ones in use, whatever the
      // branches above set.
      viewModel.ExpirationVisibility = Visibility.Collapsed;
      viewModel.LegalText2Visibility = Visibility.Collapsed;
      viewModel.LegalText3Visibility = Visibility.Collapsed;
      viewModel.MessageVisibility = Visibility.Collapsed;
      // Walks footnotes in first-seen order; the model has only three slots.
      foreach (PresentOffersViewController.LegalText legalText in legalTextStrings.Values.OrderBy<PresentOffersViewController.LegalText, int>((Func<PresentOffersViewController.LegalText, int>) (v => v.Order)))
      {
        switch (legalText.Order)
        {
          case 1:
            // A lone footnote is shown without its asterisk because no tile needs a marker to
            // point at it; with two types the lines read "*" plus text and "**" plus text.
            viewModel.LegalText1 = (legalTextStrings.Count == 1 ? string.Empty : legalText.Asterisk) + legalText.Text;
            continue;
          case 2:
            viewModel.LegalText2 = legalText.Asterisk + legalText.Text;
            viewModel.LegalText2Visibility = Visibility.Visible;
            continue;
          case 3:
            viewModel.LegalText3 = legalText.Asterisk + legalText.Text;
            viewModel.LegalText3Visibility = Visibility.Visible;
            continue;
          // A fourth or later distinct legal text type is not shown.
          default:
            continue;
        }
      }
      // Expiry is shown unless the first offer is in-cart. The date comes from the first offer
      // only and is read through Value, so that offer must carry an expiration date.
      if (customerOffer == null || customerOffer.OfferScopeType != OfferScopeType.InCart)
      {
        viewModel.ExpirationVisibility = Visibility.Visible;
        viewModel.ExpirationText = string.Format(Resources.offer_expires_message, parameters.CustomerOffers.First<CustomerOffer>().ExpirationDate.Value.ToString("M/d/yy"));
      }
      PresentOffersViewController.PopulateOfferInfo(viewModel, parameters, continueCommand, legalTextStrings);
    }

    /// <summary>
    /// Entries are created in the order types first appear in the offer list, and only the first
    /// offer of each type supplies the text. Example: types Long, Long, Short give Long with order
    /// 1 and asterisk "*", and Short with order 2 and asterisk "**". A type not handled by the
    /// switch still gets an entry and a number, with empty text.
    /// </summary>
    private static Dictionary<LegalTextType, PresentOffersViewController.LegalText> GetLegalTextStrings(
      PresentOffersViewInfo parameters)
    {
      Dictionary<LegalTextType, PresentOffersViewController.LegalText> dictionary = new Dictionary<LegalTextType, PresentOffersViewController.LegalText>();
      int num1 = 0;
      foreach (CustomerOffer customerOffer in parameters.CustomerOffers)
      {
        if (!dictionary.ContainsKey(customerOffer.LegalTextType))
        {
          ++num1;
          string str = string.Empty;
          switch (customerOffer.LegalTextType)
          {
            case LegalTextType.LongLegalText:
              str = Resources.offer_legal_text;
              break;
            case LegalTextType.MoneyNeverPaidMessage:
              // The money-never-paid text reads its nights and discounted price from the first
              // OfferProducts entry of that offer.
              str = string.Format(Resources.offer_mnp_message, customerOffer.OfferProducts[0].NumberOfNights, customerOffer.OfferProducts[0].DiscountedPrice);
              break;
            case LegalTextType.ShortLegalText:
              str = Resources.offer_legal_text_short;
              break;
            case LegalTextType.OfferPurchase:
              str = Resources.offer_legal_text_purchase;
              break;
            case LegalTextType.ExpirationDateLegalText:
              // Formats the expiration date as month and day without leading zeros and a two-digit
              // year; Value requires the date to be set.
              str = string.Format(Resources.offer_legal_text_with_expiration_date, customerOffer.ExpirationDate.Value.ToString("M/d/yy"));
              break;
          }
          dictionary.Add(customerOffer.LegalTextType, new PresentOffersViewController.LegalText()
          {
            Order = num1,
            Text = str,
            Asterisk = new string('*', num1)
          });
        }
      }
      return dictionary;
    }

    /// <summary>
    /// Makes one OfferInfoModel per offer in list order, sharing the screen's commands. Layout
    /// flags come from list positions rather than from each offer: they depend on the count and on
    /// the segment types at indexes 0, 1 and 2.
    /// </summary>
    private static void PopulateOfferInfo(
      PresentOffersViewModel viewModel,
      PresentOffersViewInfo parameters,
      DynamicRoutedCommand continueCommand,
      Dictionary<LegalTextType, PresentOffersViewController.LegalText> legalTextStrings)
    {
      FrameworkElement viewUserControl = GetViewUserControl();
      viewModel.Offers = new ObservableCollection<OfferInfoModel>();
      // True for a single offer, and also for any list whose first offer is neither PerksEligible
      // nor PerksIneligible. For example, two offers where the first is in another segment still
      // get full-width 1028 tiles.
      bool isSingle = parameters.CustomerOffers.Count == 1 || parameters.CustomerOffers[0].CustomerSegmentType != CustomerSegmentType.PerksEligible && parameters.CustomerOffers[0].CustomerSegmentType != CustomerSegmentType.PerksIneligible;
      // Two-up needs exactly two offers, the second PerksEligible or PerksIneligible.
      bool isDouble = parameters.CustomerOffers.Count == 2 && (parameters.CustomerOffers[1].CustomerSegmentType == CustomerSegmentType.PerksEligible || parameters.CustomerOffers[1].CustomerSegmentType == CustomerSegmentType.PerksIneligible);
      // Three-up needs exactly three offers, the third PerksEligible or PerksIneligible.
      bool flag1 = parameters.CustomerOffers.Count == 3 && (parameters.CustomerOffers[2].CustomerSegmentType == CustomerSegmentType.PerksEligible || parameters.CustomerOffers[2].CustomerSegmentType == CustomerSegmentType.PerksIneligible);
      // Computed over the whole list because it changes the case and styles of every in-cart tile,
      // not only the money-never-paid one.
      bool hasMnpOffer = parameters.CustomerOffers.Any<CustomerOffer>((Func<CustomerOffer, bool>) (o => o.DiscountType == OfferDiscountType.MoneyNeverPaid));
      int num1 = 0;
      foreach (CustomerOffer customerOffer in parameters.CustomerOffers)
      {
        ++num1;
        OfferInfoModel offer = new OfferInfoModel();
        offer.ControlWidth = isSingle ? 1028 : 514;
        // Depends on OfferAreaHeight already set by PopulateModelText. In three-up the first tile
        // takes the full height and the others half of it less 2, so 576 gives 576, 286 and 286.
        offer.ControlHeight = (int) (flag1 && num1 > 1 ? viewModel.OfferAreaHeight / 2.0 - 2.0 : viewModel.OfferAreaHeight);
        offer.OneUpVisibility = isSingle ? Visibility.Visible : Visibility.Collapsed;
        offer.TwoUpVisibility = isDouble ? Visibility.Visible : Visibility.Collapsed;
        offer.ThreeUpVisibility = flag1 ? Visibility.Visible : Visibility.Collapsed;
        // A per-tile cancel button appears only on the wide layout and never on next-visit offers.
        offer.CancelButtonVisibility = isSingle && customerOffer.OfferScopeType != OfferScopeType.NextVisit ? Visibility.Visible : Visibility.Collapsed;
        offer.BannerVisibility = isSingle && customerOffer.DiscountType == OfferDiscountType.MoneyNeverPaid ? Visibility.Visible : Visibility.Collapsed;
        offer.ImageVisibility = Visibility.Collapsed;
        offer.PerksIconsVisibility = Visibility.Collapsed;
        offer.MessageTextVisibility = Visibility.Collapsed;
        offer.TextHorizontalAlignment = HorizontalAlignment.Center;
        // Every tile shares the screen's commands, so any tile's buttons run the same two
        // handlers.
        offer.CancelButtonCommand = viewModel.CancelButtonCommand;
        offer.ContinueButtonCommand = continueCommand;
        offer.CustomerOffer = customerOffer;
        offer.BannerText = Resources.offer_info_single_banner_text;
        // The singular and plural family strings are worked out once here and passed to whichever
        // builder handles the offer.
        TitleFamily? titleFamily1 = CustomerOfferFunctions.GetTitleFamilyFromOffer(customerOffer);
        string singularTitleFamilyString = CustomerOfferFunctions.GetSingularTitleFamilyString(titleFamily1);
        string titleFamilyString = CustomerOfferFunctions.GetPluralTitleFamilyString(titleFamily1);
        offer.StyledTextLines = new ObservableCollection<StyledTextModel>();
        // Segment is checked before scope, so a perks-equivalent offer always uses the perks
        // builder. An offer matching none of these branches is still added, with no text lines.
        if (customerOffer.CustomerSegmentType == CustomerSegmentType.PerksEquivalentOffer)
        {
          // Side effect on the shared session: it records that a perks signup offer was shown
          // whenever such a tile is built.
          Session.Session.Instance.BrowseState.SignupFlowState.WasPerksSignupOfferPresented = true;
          PresentOffersViewController.SetContentForPerksEquivalentOffer(viewUserControl, customerOffer, offer, singularTitleFamilyString);
        }
        else if (customerOffer.OfferScopeType == OfferScopeType.InCart)
          PresentOffersViewController.SetTextLinesForInCartOffer(viewUserControl, isSingle, isDouble, customerOffer, offer, singularTitleFamilyString, titleFamilyString, hasMnpOffer, legalTextStrings);
        else if (customerOffer.OfferScopeType == OfferScopeType.NextVisit)
          PresentOffersViewController.SetTextLinesForNextVisitOffer(viewUserControl, isSingle, customerOffer, offer, singularTitleFamilyString);
        else if (customerOffer.OfferScopeType == OfferScopeType.StoredRedeemable)
          PresentOffersViewController.SetTextLinesForStoredRedeemableOffer(viewUserControl, isSingle, customerOffer, offer, singularTitleFamilyString);
        viewModel.Offers.Add(offer);
      }
    }

    /// <summary>
    /// Builds the perks tile. The first chain sets the headline for Amount, ExtraDvd and Free. The
    /// separate PerksSignup check then either builds the two signup lines and icon texts or, for
    /// every other type, shows the join-perks message. The last pending line is added only at the
    /// end.
    /// </summary>
    private static void SetContentForPerksEquivalentOffer(
      FrameworkElement viewUserControl,
      CustomerOffer offer,
      OfferInfoModel offerInfoModel,
      string singularFamily)
    {
      StyledTextModel styledTextModel1 = new StyledTextModel();
      if (offer.DiscountType == OfferDiscountType.Amount)
      {
        offerInfoModel.TopMargin = 60;
        styledTextModel1.Text = string.Format(Resources.offer_info_amount_off_current_rental, offer.Amount, singularFamily.ToLower());
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_big_bold_perks");
      }
      else if (offer.DiscountType == OfferDiscountType.ExtraDvd)
      {
        offerInfoModel.TopMargin = 60;
        styledTextModel1.Text = Resources.offer_info_perks_extra_dvd;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_big_bold_perks");
      }
      else if (offer.DiscountType == OfferDiscountType.Free)
      {
        offerInfoModel.TextHorizontalAlignment = HorizontalAlignment.Left;
        offerInfoModel.TopMargin = 60;
        offerInfoModel.ImageVisibility = Visibility.Visible;
        offerInfoModel.Image = OrchestrationService.GetProductBitmapImage(offer.TargetProductInCart);
        styledTextModel1.Text = Resources.offer_info_get_first_night;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_top_line");
        // Free writes two lines: the first is added here, and the second is left pending for the
        // final Add below.
        offerInfoModel.StyledTextLines.Add(styledTextModel1);
        styledTextModel1 = new StyledTextModel();
        styledTextModel1.Text = Resources.offer_info_free_exclamation;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_big_bold_line_2");
      }
      // An independent check, not part of the chain above; a PerksSignup offer reaches it with the
      // fresh, empty line model created at the top.
      if (offer.DiscountType == OfferDiscountType.PerksSignup)
      {
        styledTextModel1.Text = Resources.offer_info_missing_out;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_big_bold_perks");
        offerInfoModel.StyledTextLines.Add(styledTextModel1);
        styledTextModel1 = new StyledTextModel();
        styledTextModel1.Text = Resources.offer_info_free_rental_for_sign_up;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_top_margin");
        offerInfoModel.PerksIconsVisibility = Visibility.Visible;
        offerInfoModel.PerksBdayGiftText = Resources.offer_info_bday_gift;
        offerInfoModel.PerksDealsText = Resources.offer_info_special_deals;
        offerInfoModel.PerksFreeRentalText = Resources.offer_info_earn_free;
      }
      else
      {
        offerInfoModel.MessageText = Resources.offer_info_join_perks;
        offerInfoModel.MessageTextStyle = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_2up");
        offerInfoModel.MessageTextVisibility = Visibility.Visible;
      }
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      offerInfoModel.ContinueButtonText = Resources.get_started_button_text;
      offerInfoModel.CancelButtonText = Resources.no_thanks_button_text;
    }

    /// <summary>
    /// Stored-redeemable tiles always start with two header lines, then two offer lines: an amount
    /// headline for Amount, and the free-night wording for any other discount type. Buttons read
    /// apply now and skip.
    /// </summary>
    private static void SetTextLinesForStoredRedeemableOffer(
      FrameworkElement viewUserControl,
      bool isSingle,
      CustomerOffer offer,
      OfferInfoModel offerInfoModel,
      string singularFamily)
    {
      StyledTextModel styledTextModel1 = new StyledTextModel();
      styledTextModel1.Text = string.Format(Resources.offer_info_hold_up);
      styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_header_bold");
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      styledTextModel1 = new StyledTextModel();
      styledTextModel1.Text = string.Format(Resources.offer_info_still_want_question);
      styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_header");
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      styledTextModel1 = new StyledTextModel();
      if (offer.DiscountType == OfferDiscountType.Amount)
      {
        styledTextModel1.Text = string.Format(Resources.offer_info_amount_off, offer.Amount);
        // The big headline style depends on width: the 1up style when wide, the 2up style
        // otherwise.
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, isSingle ? "offer_info_big_bold_1up" : "offer_info_big_bold_2up");
        offerInfoModel.StyledTextLines.Add(styledTextModel1);
        styledTextModel1 = new StyledTextModel();
        styledTextModel1.Text = string.Format(Resources.offer_info_1_night_rental, singularFamily.ToUpper());
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_bold");
      }
      else
      {
        styledTextModel1.Text = Resources.offer_info_free_1_night;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, isSingle ? "offer_info_less_big_bold" : "offer_info_big_bold_2up");
        offerInfoModel.StyledTextLines.Add(styledTextModel1);
        styledTextModel1 = new StyledTextModel();
        styledTextModel1.Text = string.Format(Resources.offer_info_disc_rental_caps, singularFamily.ToUpper());
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_bold");
      }
      // Adds the second offer line left pending by either branch.
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      offerInfoModel.ContinueButtonText = Resources.apply_now_button_text;
      offerInfoModel.CancelButtonText = Resources.skip_button_text;
    }

    /// <summary>
    /// Same shape as the stored-redeemable builder, but with one header line and a closing line
    /// listing the eligible formats. Only the continue text is set, because tiles of this scope
    /// never show a cancel button.
    /// </summary>
    private static void SetTextLinesForNextVisitOffer(
      FrameworkElement viewUserControl,
      bool isSingle,
      CustomerOffer offer,
      OfferInfoModel offerInfoModel,
      string singularFamily)
    {
      StyledTextModel styledTextModel1 = new StyledTextModel();
      styledTextModel1.Text = string.Format(Resources.offer_next_visit_header);
      styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, isSingle ? "offer_info_medium_1up" : "offer_info_medium_2up");
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      styledTextModel1 = new StyledTextModel();
      if (offer.DiscountType == OfferDiscountType.Amount)
      {
        styledTextModel1.Text = string.Format(Resources.offer_info_amount_off, offer.Amount);
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, isSingle ? "offer_info_big_bold_1up" : "offer_info_big_bold_2up");
        offerInfoModel.StyledTextLines.Add(styledTextModel1);
        styledTextModel1 = new StyledTextModel();
        styledTextModel1.Text = string.Format(Resources.offer_info_next_1_night_rental, singularFamily.ToUpper());
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_bold");
      }
      else
      {
        styledTextModel1.Text = Resources.offer_info_free_1_night;
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, isSingle ? "offer_info_less_big_bold" : "offer_info_big_bold_2up");
        offerInfoModel.StyledTextLines.Add(styledTextModel1);
        styledTextModel1 = new StyledTextModel();
        styledTextModel1.Text = string.Format(Resources.offer_info_disc_rental_caps, singularFamily.ToUpper());
        styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_medium_bold");
      }
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      styledTextModel1 = new StyledTextModel();
      styledTextModel1.Text = PresentOffersViewController.BuildFormatListLineText(offer);
      styledTextModel1.Style = WPFFunctions.GetStyle(viewUserControl, "offer_info_small_serif");
      offerInfoModel.StyledTextLines.Add(styledTextModel1);
      offerInfoModel.ContinueButtonText = Resources.got_it_button;
    }

    /// <summary>
    /// Returns the format list in parentheses, or an empty string when nothing qualifies. Explicit
    /// FormatIds are used unless the list is empty or contains 0; otherwise types come from the
    /// offer's title family. flag1 means every game type is covered, so they collapse into one
    /// word; flag2 asks for that single game word at the end.
    /// </summary>
    private static string BuildFormatListLineText(CustomerOffer offer)
    {
      List<string> stringList = new List<string>();
      List<TitleType> titleTypes = new List<TitleType>();
      bool flag1 = true;
      bool flag2 = false;
      if (offer.FormatIds != null && offer.FormatIds.Count > 0 && !offer.FormatIds.Contains(0))
      {
        List<TitleType> typesFromFormatIds = CustomerOfferFunctions.GetTitleTypesFromFormatIds(offer.FormatIds);
        // With IncludeFormats set, the ids are used as given; otherwise the resolved types go
        // through GetIncludedTitleTypes first.
        titleTypes = !offer.IncludeFormats ? CustomerOfferFunctions.GetIncludedTitleTypes(typesFromFormatIds) : typesFromFormatIds;
        flag1 = CustomerOfferFunctions.AreAllGameTypesIncluded(titleTypes, true);
      }
      else
      {
        // Family fallback: disc families list DVD and Blu-ray, plus 4K only when the kiosk has 4K
        // discs. BlueRay and Game families append the game word, so the Game family alone yields
        // only that word.
        if (offer.TitleFamily == TitleFamily.BlueRay || offer.TitleFamily == TitleFamily.DVD)
        {
          titleTypes.Add(TitleType.DVD);
          titleTypes.Add(TitleType.BluRay);
          if (CustomerOfferFunctions.KioskHas4kDiscs())
            titleTypes.Add(TitleType.FourKUhd);
        }
        if (offer.TitleFamily == TitleFamily.BlueRay || offer.TitleFamily == TitleFamily.Game)
          flag2 = true;
      }
      foreach (TitleType format in titleTypes)
      {
        TitleFamily? titleFamily = format.GetTitleFamily();
        // Types outside the game family are listed, except Digital and except 4K when the kiosk
        // has no 4K discs. Game types collapse into one word when all are included, and are listed
        // one by one otherwise.
        if (!(titleFamily.GetValueOrDefault() == TitleFamily.Game & titleFamily.HasValue))
        {
          if ((format != TitleType.FourKUhd || CustomerOfferFunctions.KioskHas4kDiscs()) && format != TitleType.Digital)
            stringList.Add(PresentOffersViewController.GetTitleTypeDisplayString(format));
        }
        else if (flag1)
          flag2 = true;
        else
          stringList.Add(PresentOffersViewController.GetTitleTypeDisplayString(format));
      }
      if (flag2)
        stringList.Add(CustomerOfferFunctions.GetSingularTitleFamilyString(new TitleFamily?(TitleFamily.Game)));
      string str = string.Empty;
      if (stringList.Count > 0)
      {
        str = "(";
        for (int index = 0; index < stringList.Count; ++index)
        {
          // Joins like a sentence: commas only between middle items when there are three or more,
          // and the Resources.or text before the last. A, B, C give "(A, B or C)"; A, B give "(A
          // or B)"; A alone gives "(A)".
          if (index > 0 && stringList.Count > 2 && index < stringList.Count - 1)
            str += ",";
          if (index > 0)
            str += " ";
          if (index > 0 && index == stringList.Count - 1)
            str = str + Resources.or + " ";
          str += stringList[index];
        }
        str += ")";
      }
      return str;
    }

    /// <summary>
    /// The three disc types use localized strings; any other type falls back to its display
    /// description.
    /// </summary>
    private static string GetTitleTypeDisplayString(TitleType type)
    {
      switch (type)
      {
        case TitleType.DVD:
          return Resources.dvd;
        case TitleType.BluRay:
          return Resources.bluray_tm;
        case TitleType.FourKUhd:
          return Resources.four_k_uhd;
        default:
          return type.GetDisplayDescription();
      }
    }

    /// <summary>
    /// Money-never-paid offers get one line with nights and a formatted price. Other offers get a
    /// lead-in line and a discount line. With no money-never-paid offer anywhere on the screen,
    /// both lines are upper-cased. Narrow tiles get their footnote asterisk from legalTextStrings;
    /// the lookup always finds the key because the dictionary was built from this same offer list.
    /// </summary>
    private static void SetTextLinesForInCartOffer(
      FrameworkElement viewUserControl,
      bool isSingle,
      bool isDouble,
      CustomerOffer offer,
      OfferInfoModel offerInfoModel,
      string singularFamily,
      string pluralFamily,
      bool hasMnpOffer,
      Dictionary<LegalTextType, PresentOffersViewController.LegalText> legalTextStrings)
    {
      StyledTextModel styledTextModel = new StyledTextModel();
      if (offer.DiscountType == OfferDiscountType.MoneyNeverPaid)
      {
        // Uses the first OfferProducts entry; the price is read through Value, so it must be set.
        styledTextModel.Text = string.Format(Resources.offer_info_add_night, offer.OfferProducts[0].NumberOfNights, offer.OfferProducts[0].DiscountedPrice.Value.ToCurrencyString(true));
        if (!isSingle)
        {
          styledTextModel.Asterisk = legalTextStrings[offer.LegalTextType].Asterisk;
          styledTextModel.AsteriskStyle = WPFFunctions.GetStyle(viewUserControl, "offer_info_asterisks");
        }
        styledTextModel.Style = PresentOffersViewController.GetStyleForBasketStretchMnp(viewUserControl, isSingle, isDouble, hasMnpOffer, "offer_info_big_bold_mnp", "offer_info_multi_mnp");
        offerInfoModel.ContinueButtonText = Resources.offer_info_mnp_continue_button_text;
      }
      else
      {
        // Purchase offers use the purchase lead-in; every other action code uses the
        // one-night-rental wording.
        if (offer.ActionCode == ActionCode.MoneyOffPurchase)
          styledTextModel.Text = string.Format(Resources.offer_info_add_a_purchase, singularFamily.ToLower());
        else
          styledTextModel.Text = string.Format(Resources.offer_info_add_a_one_night_rental, singularFamily.ToLower());
        if (!hasMnpOffer)
          styledTextModel.Text = styledTextModel.Text.ToUpper();
        styledTextModel.Style = PresentOffersViewController.GetStyleForBasketStretchMnp(viewUserControl, isSingle, isDouble, hasMnpOffer, "offer_info_medium_1up", "offer_info_medium_2up");
        offerInfoModel.StyledTextLines.Add(styledTextModel);
        styledTextModel = new StyledTextModel();
        // Only Amount, Free and Percent set text on the second line, and the same style pair
        // serves all three.
        if (offer.DiscountType == OfferDiscountType.Amount)
        {
          styledTextModel.Text = string.Format(Resources.offer_info_amount_off, offer.Amount);
          styledTextModel.Style = PresentOffersViewController.GetStyleForBasketStretchMnp(viewUserControl, isSingle, isDouble, hasMnpOffer, "offer_info_big_bold_1up", "offer_info_big_bold_2up");
        }
        else if (offer.DiscountType == OfferDiscountType.Free)
        {
          styledTextModel.Text = Resources.offer_info_free;
          styledTextModel.Style = PresentOffersViewController.GetStyleForBasketStretchMnp(viewUserControl, isSingle, isDouble, hasMnpOffer, "offer_info_big_bold_1up", "offer_info_big_bold_2up");
        }
        else if (offer.DiscountType == OfferDiscountType.Percent)
        {
          styledTextModel.Text = string.Format(Resources.offer_info_percent_off, offer.Amount);
          styledTextModel.Style = PresentOffersViewController.GetStyleForBasketStretchMnp(viewUserControl, isSingle, isDouble, hasMnpOffer, "offer_info_big_bold_1up", "offer_info_big_bold_2up");
        }
        if (!hasMnpOffer)
          styledTextModel.Text = styledTextModel.Text.ToUpper();
        // The asterisk sits on the discount line here, while money-never-paid tiles put it on
        // their only line.
        if (!isSingle)
        {
          styledTextModel.Asterisk = legalTextStrings[offer.LegalTextType].Asterisk;
          styledTextModel.AsteriskStyle = WPFFunctions.GetStyle(viewUserControl, "offer_info_asterisks");
        }
        offerInfoModel.ContinueButtonText = string.Format(Resources.offer_info_continue_button_text, pluralFamily);
      }
      offerInfoModel.StyledTextLines.Add(styledTextModel);
      offerInfoModel.CancelButtonText = Resources.no_thanks_button_text;
    }

    /// <summary>
    /// Picks a style name. Wide tiles use the 1up name, and narrow tiles with no money-never-paid
    /// offer use the 2up name. Narrow tiles with such an offer use a fixed multi style for two-up
    /// and the 3up style otherwise, ignoring both names passed in. Example: three offers including
    /// one money-never-paid, not wide and not two-up, give "offer_info_3up_mnp".
    /// </summary>
    private static Style GetStyleForBasketStretchMnp(
      FrameworkElement viewUserControl,
      bool isSingle,
      bool isDouble,
      bool hasMnpOffer,
      string styleName1up,
      string styleName2up)
    {
      string resourceName;
      if (isSingle)
        resourceName = styleName1up;
      else if (!hasMnpOffer)
        resourceName = styleName2up;
      else if (isDouble)
      {
        resourceName = "offer_info_multi_mnp";
      }
      else
      {
        resourceName = "offer_info_3up_mnp";
      }
      return WPFFunctions.GetStyle(viewUserControl, resourceName);
    }

    /// <summary>
    /// Does nothing unless a speech service exists and is enabled. The factory returns a control
    /// with one looping part whose Refresh rebuilds all events and texts from the model's current
    /// offers and legal lines.
    /// </summary>
    private static void ConfigureTTS(PresentOffersViewModel viewModel)
    {
      ITextToSpeechService service;
      if (!((service = ServiceLocator.Instance.GetService<ITextToSpeechService>()) != null && service.TTSEnabled) || viewModel == null)
        return;
      viewModel.OnGetSpeechControl = (Func<ISpeechControl>) (() =>
      {
        SpeechControl speechControl = new SpeechControl();
        speechControl.Name = "tts_present_offers_view";
        SpeechPart part = new SpeechPart();
        part.Name = "Intro";
        part.Loop = true;
        part.StartPause = 250;
        part.EndPause = 10000;
        part.Refresh = (Action) (() =>
        {
          // Clearing first keeps repeated refreshes from piling up duplicate key mappings and
          // texts.
          part.Clear();
          part.Events.Add((ISpeechPartEvent) new MapKeyPressToAction()
          {
            KeyCode = "CANCEL",
            Action = (Action) (() => viewModel?.CancelButtonCommand.Execute((object) null))
          });
          int count = viewModel.Offers.Count;
          if (count > 1)
            part.Texts.Add((ITextPart) new TextPart()
            {
              Text = string.Format("You have {0} offers available.", count)
            });
          int i = 1;
          foreach (OfferInfoModel offer in (Collection<OfferInfoModel>) viewModel.Offers)
          {
            StringBuilder stringBuilder = new StringBuilder();
            if (count > 1)
            {
              // Ordinal words cover the first three offers; any further offer is called "next".
              string str = "next";
              switch (i)
              {
                case 1:
                  str = "first";
                  break;
                case 2:
                  str = "2nd";
                  break;
                case 3:
                  str = "third";
                  break;
              }
              stringBuilder.Append("The " + str + " offer is ");
            }
            // The spoken description joins every styled line of the tile, each preceded by a
            // space.
            foreach (StyledTextModel styledTextLine in (Collection<StyledTextModel>) offer.StyledTextLines)
            {
              stringBuilder.Append(" ");
              stringBuilder.Append(styledTextLine.Text);
            }
            part.Texts.Add((ITextPart) new TextPart()
            {
              Text = stringBuilder.ToString()
            });
            part.Events.Add((ISpeechPartEvent) new MapKeyPressToAction()
            {
              // Number keys start at "1" and follow list order, matching the spoken "press {0}"
              // prompt for the same offer.
              KeyCode = i.ToString(),
              Action = (Action) (() => offer.ContinueButtonCommand.Execute((object) offer.CustomerOffer))
            });
            part.Texts.Add((ITextPart) new TextPart()
            {
              Text = string.Format("To Accept this offer press {0}", i)
            });
            ++i;
          }
          if (count > 1)
          {
            part.Texts.Add((ITextPart) new TextPart()
            {
              Text = "These Offers are good during this visit only."
            });
            part.Texts.Add((ITextPart) new TextPart()
            {
              Text = "To decline all offers and continue with your current cart press Cancel."
            });
          }
          else
          {
            part.Texts.Add((ITextPart) new TextPart()
            {
              Text = "To skip this offer and continue with your current cart press Cancel."
            });
            // For a single offer, the expiry sentence is spoken only when the expiration line is
            // visible on screen.
            if (viewModel?.ExpirationVisibility == Visibility.Visible)
              part.Texts.Add((ITextPart) new TextPart()
              {
                Text = "This offer " + viewModel.ExpirationText + "."
              });
          }
          // Only the first two legal lines are spoken; LegalText3 is not read.
          part.Texts.Add((ITextPart) new TextPart()
          {
            Text = viewModel?.LegalText1
          });
          part.Texts.Add((ITextPart) new TextPart()
          {
            Text = viewModel?.LegalText2
          });
        });
        speechControl.SpeechParts.Add((ISpeechPart) part);
        int sequence = 0;
        // Numbers the parts from 0 in list order; with the one part here, its sequence is 0.
        speechControl.SpeechParts.ForEach((Action<ISpeechPart>) (x => x.Sequence = sequence++));
        return (ISpeechControl) speechControl;
      });
    }

    /// <summary>
    /// Removes the timeout timer started by ConfigureView, found by its name.
    /// </summary>
    public static void LeaveView() => OrchestrationService.RemoveTimer("PresentOffersViewTimer");

    /// <summary>
    /// One numbered footnote: Order sets its display slot, and Asterisk holds that many "*"
    /// characters to mark the tiles it applies to.
    /// </summary>
    private class LegalText
    {
      public int Order { get; set; }

      public string Text { get; set; }

      public string Asterisk { get; set; }
    }
  }
}
