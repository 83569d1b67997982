/*
 * Opens the shared "help_document_view" on a chosen help document and sets up that view's model
 * each time it is shown. Each Show method records the starting document and page 1 in the session
 * help state, arranges idle timers, puts a back action into HelpViewControllerParameters and asks
 * the orchestration service to show the view. ConfigureHelpView then reads that session state to
 * pick the document, rebuilds the document map and button list, loads the XPS file and routes
 * model events back into the session state. Static fields remember the last back and logo handlers
 * so each show swaps them in place of adding more.
 */
using Brarito.Controls;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Extensions;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;

namespace Brarito.Rental.Services.Controllers
{
  public class HelpViewController : BaseViewController
  {
    /// <summary>
    /// Name of a second timer that ShowHelpDocument, ShowMobileFaqAndPrivacy and ShowJoinPerks
    /// create and start; their back actions stop and remove it before anything else is resumed.
    /// </summary>
    private const string LoyaltyTimeoutTimerName = "loyalty_help_view_timer";
    /// <summary>
    /// Back handler added to OnGoBack by the last ConfigureHelpView call. The next call
    /// unsubscribes it before adding its own, so a reused model keeps a single back handler instead
    /// of running every earlier one.
    /// </summary>
    private static Action lastGoBackAction;
    /// <summary>
    /// Logo handler added by the last ConfigureHelpView call, kept so it can be swapped out the
    /// same way as lastGoBackAction.
    /// </summary>
    private static Action lastBraritoLogoAction;

    /// <summary>
    /// Does not set the session help state, so the view opens on whatever document and page the
    /// session last recorded, or on FAQs at page 1 when there is none.
    /// </summary>
    public static void ShowFullHelpView(
      bool allowFMA,
      bool restartTimer,
      string analyticsContext = null)
    {
      Action action1 = (Action) (() =>
      {
        AnalyticsService?.AddButtonPressEvent("HelpBack");
        IViewService service = ServiceLocator.Instance.GetService<IViewService>();
        // The name from Peek(1) is compared with the start-over view name. When they match and no
        // personalization session is signed in, back closes the session and starts a new rental
        // session instead of going back to that view.
        string str = service != null ? service.Peek(1) : null;
        // The idle timeout is reset on back only when the caller asked for restartTimer.
        if (restartTimer)
          OrchestrationService.ResetApplicationIdleTimerTimeout();
        if ((service != null ? service.GetStartOverViewName() : null) == str && !OrchestrationService.IsPersonalizationSessionSignedIn())
        {
          ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession((string) null, true);
        }
        else
        {
          OrchestrationService.ViewGoBackSafe("go_back", false);
        }
      });
      // When allowFMA is false, the logo action stays null, and subscribing null to
      // OnBraritoLogoCommand adds no handler.
      Action action2 = null;
      if (allowFMA)
        action2 = (Action) (() => OrchestrationService.ExecuteScript("activate_fa"));
      // With restartTimer false the current idle timer is left as it is; with true it is reset and
      // "idle_timer" is started before the view is shown.
      if (restartTimer)
      {
        OrchestrationService.ResetApplicationIdleTimerTimeout();
        OrchestrationService.StartIdleTimer("idle_timer", false);
      }
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = analyticsContext,
        GoBackAction = action1,
        ClickBraritoLogoAction = action2
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// Opens Terms under the standard "idle_timer"; back resets the timeout and goes back. The
    /// two-argument overload below opens the same document but uses the separate timer instead.
    /// </summary>
    public static void ShowTermsAndConditions(string analysisContext = null)
    {
      Action action = (Action) (() =>
      {
        AnalyticsService?.AddButtonPressEvent("HelpBack");
        OrchestrationService.ResetApplicationIdleTimerTimeout();
        OrchestrationService.ViewGoBackSafe("go_back", false);
      });
      // Without a session nothing is recorded, and ConfigureHelpView falls back to FAQs, not
      // Terms.
      if (Session.Session.Instance != null)
      {
        Session.Session.Instance.HelpState.CurrentHelpDocument = HelpDocuments.Terms;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
      }
      OrchestrationService.ResetApplicationIdleTimerTimeout();
      OrchestrationService.StartIdleTimer("idle_timer", false);
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = analysisContext,
        GoBackAction = action
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// Goes through ShowHelpDocument, which suspends the named timer and runs the separate timer
    /// while Terms is open.
    /// </summary>
    public static void ShowTermsAndConditions(string analysisContext, string idleTimerName) => HelpViewController.ShowHelpDocument(analysisContext, HelpDocuments.Terms, idleTimerName);

    /// <summary>
    /// Same steps as the one-argument ShowTermsAndConditions; only the starting document differs.
    /// </summary>
    public static void ShowSubscriptions(string analysisContext = null)
    {
      Action action = (Action) (() =>
      {
        AnalyticsService?.AddButtonPressEvent("HelpBack");
        OrchestrationService.ResetApplicationIdleTimerTimeout();
        OrchestrationService.ViewGoBackSafe("go_back", false);
      });
      if (Session.Session.Instance != null)
      {
        Session.Session.Instance.HelpState.CurrentHelpDocument = HelpDocuments.Subscriptions;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
      }
      OrchestrationService.ResetApplicationIdleTimerTimeout();
      OrchestrationService.StartIdleTimer("idle_timer", false);
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = analysisContext,
        GoBackAction = action
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// Same steps as the one-argument ShowTermsAndConditions, starting on BraritoPlus.
    /// </summary>
    public static void ShowBraritoPlus(string analysisContext = null)
    {
      Action action = (Action) (() =>
      {
        AnalyticsService?.AddButtonPressEvent("HelpBack");
        OrchestrationService.ResetApplicationIdleTimerTimeout();
        OrchestrationService.ViewGoBackSafe("go_back", false);
      });
      if (Session.Session.Instance != null)
      {
        Session.Session.Instance.HelpState.CurrentHelpDocument = HelpDocuments.BraritoPlus;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
      }
      OrchestrationService.ResetApplicationIdleTimerTimeout();
      OrchestrationService.StartIdleTimer("idle_timer", false);
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = analysisContext,
        GoBackAction = action
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// The order matters: the caller's timer is suspended, then the separate timer is created and
    /// started with the back action. Back stops and removes that timer, then resumes the caller's
    /// one. Example: with idleTimerName "idle_timer", it is suspended when help opens and resumed
    /// when help closes.
    /// </summary>
    private static void ShowHelpDocument(
      string analysisContext,
      HelpDocuments helpDocuments,
      string idleTimerName = "idle_timer")
    {
      Action action = (Action) (() =>
      {
        AnalyticsService?.AddButtonPressEvent("HelpBack");
        // The separate timer is stopped and removed before the caller's timer is resumed, so only
        // the caller's timer is active when the view goes back.
        OrchestrationService.StopIdleTimer(LoyaltyTimeoutTimerName);
        OrchestrationService.RemoveIdleTimer(LoyaltyTimeoutTimerName);
        OrchestrationService.ResumeIdleTimer(idleTimerName);
        OrchestrationService.ViewGoBackSafe("go_back", false);
      });
      if (Session.Session.Instance != null)
      {
        Session.Session.Instance.HelpState.CurrentHelpDocument = helpDocuments;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
      }
      OrchestrationService.SuspendIdleTimer(idleTimerName);
      OrchestrationService.CreateIdleTimer(LoyaltyTimeoutTimerName);
      // The same back action is handed to the timer as well as to the view.
      OrchestrationService.StartIdleTimer(40000, action, LoyaltyTimeoutTimerName);
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = analysisContext,
        GoBackAction = action
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// Opens Mobile FAQs when the resource bundle has "document-mobile-faqs", otherwise Privacy.
    /// The check uses that fixed name, while the Mobile FAQ button in BuildHelpDocButtons checks
    /// the configured MobileFaqDocument name.
    /// </summary>
    public static void ShowMobileFaqAndPrivacy(string analysisContext, string idleTimerName = "idle_timer")
    {
      Action action = (Action) (() =>
      {
        AnalyticsService?.AddButtonPressEvent("HelpBack");
        OrchestrationService.StopIdleTimer(LoyaltyTimeoutTimerName);
        OrchestrationService.RemoveIdleTimer(LoyaltyTimeoutTimerName);
        OrchestrationService.ResumeIdleTimer(idleTimerName);
        OrchestrationService.ViewGoBackSafe("go_back", false);
      });
      if (Session.Session.Instance != null)
      {
        if (ServiceLocator.Instance.GetService<IResourceBundleService>().GetResource("document-mobile-faqs") != null)
          Session.Session.Instance.HelpState.CurrentHelpDocument = HelpDocuments.MobileFAQs;
        else
          Session.Session.Instance.HelpState.CurrentHelpDocument = HelpDocuments.Privacy;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
      }
      OrchestrationService.SuspendIdleTimer(idleTimerName);
      OrchestrationService.CreateIdleTimer(LoyaltyTimeoutTimerName);
      OrchestrationService.StartIdleTimer(40000, action, LoyaltyTimeoutTimerName);
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = analysisContext,
        GoBackAction = action
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// The view does not navigate by itself here: back calls the caller's goBackAction, and when it
    /// is null back only clears the timers. The named timer is not suspended before the separate
    /// timer starts.
    /// </summary>
    public static void ShowJoinPerks(Action goBackAction, string idleTimerName = "idle_timer")
    {
      Action action = (Action) (() =>
      {
        // The "perks_terms" context matches the AnalysisContext fixed below.
        AnalyticsService?.AddButtonPressEvent("HelpBack", "perks_terms");
        OrchestrationService.StopIdleTimer(LoyaltyTimeoutTimerName);
        OrchestrationService.RemoveIdleTimer(LoyaltyTimeoutTimerName);
        OrchestrationService.ResumeIdleTimer(idleTimerName);
        goBackAction?.Invoke();
      });
      if (Session.Session.Instance != null)
      {
        Session.Session.Instance.HelpState.CurrentHelpDocument = HelpDocuments.Perks;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
      }
      OrchestrationService.CreateIdleTimer(LoyaltyTimeoutTimerName);
      OrchestrationService.StartIdleTimer(40000, action, LoyaltyTimeoutTimerName);
      HelpViewControllerParameters viewControllerParameters = new HelpViewControllerParameters()
      {
        AnalysisContext = "perks_terms",
        GoBackAction = action
      };
      OrchestrationService.ViewShow("help_document_view", (object) viewControllerParameters);
    }

    /// <summary>
    /// Runs each time the view is shown. It reuses the existing view model when there is one, so
    /// most += subscriptions below add another handler on every call.
    /// </summary>
    public static void ConfigureHelpView(HelpViewControllerParameters parameters)
    {
      // Comes before any Resources string is read below, since those lookups follow the current UI
      // culture.
      OrchestrationService.SetCurrentUICulture();
      // When the current view is not a HelpViewUserControl, nothing is set up.
      if (!(GetViewUserControl() is HelpViewUserControl viewUserControl))
        return;
      string.IsNullOrWhiteSpace(parameters.AnalysisContext);
      IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
      // The control's existing model is reused, so state and handlers from earlier shows carry
      // over; a new model is made only when there is none.
      HelpViewModel dataContext = viewUserControl.DataContext as HelpViewModel ?? new HelpViewModel();
      // Document and page changes are copied into the session help state, which is read back below
      // the next time the view is set up. The view therefore reopens on the same document and
      // page.
      dataContext.OnHelpDocumentChanged += (HelpViewModel.HelpDocumentChangedHandler) (helpDocument =>
      {
        if (Session.Session.Instance == null)
          return;
        Session.Session.Instance.HelpState.CurrentHelpDocument = helpDocument;
      });
      dataContext.OnHelpDocumentPageChanged += (HelpViewModel.HelpDocumentPageChangedHandler) (pageNumber =>
      {
        if (Session.Session.Instance == null)
          return;
        Session.Session.Instance.HelpState.CurrentHelpDocumentPage = pageNumber;
      });
      // A document missing from HelpDocumentInfoList is ignored. Otherwise the session and the
      // model move to page 1 of that document, and the XPS file, title and contact text are
      // refreshed. Example: pressing Privacy gives the title privacy_policy_title and hides the
      // contact text. The list is read when the button is pressed, so it is the one last rebuilt
      // below.
      dataContext.OnHelpDocumentButtonPress += (HelpViewModel.HelpDocumentChangedHandler) (helpDocument =>
      {
        HelpViewModel.HelpDocumentInfo info = (HelpViewModel.HelpDocumentInfo) null;
        dataContext.HelpDocumentInfoList.TryGetValue(helpDocument, out info);
        if (info == null)
          return;
        if (Session.Session.Instance != null)
        {
          Session.Session.Instance.HelpState.CurrentHelpDocument = helpDocument;
          Session.Session.Instance.HelpState.CurrentHelpDocumentPage = 1;
        }
        dataContext.CurrentHelpDocument = helpDocument;
        dataContext.CurrentHelpDocumentPage = 1;
        dataContext.XpsDocument = HelpViewController.LoadXpsDocument(info);
        HelpViewController.SetTitle(dataContext);
        dataContext.ShowContactText = dataContext.CurrentHelpDocument == HelpDocuments.FAQs || dataContext.CurrentHelpDocument == HelpDocuments.MobileFAQs;
        AnalyticsService?.AddButtonPressEvent("HelpSelectDocument", info.AnalyticsButtonName);
      });
      // Removes the handler added on the previous show, then adds this show's handler. On the
      // first call lastGoBackAction is null.
      dataContext.OnGoBack -= lastGoBackAction;
      dataContext.OnGoBack += parameters.GoBackAction;
      lastGoBackAction = parameters.GoBackAction;
      dataContext.OnBraritoLogoCommand -= lastBraritoLogoAction;
      dataContext.OnBraritoLogoCommand += parameters.ClickBraritoLogoAction;
      lastBraritoLogoAction = parameters.ClickBraritoLogoAction;
      // The source "Left" gives "help-page-back," and any other value gives "help-page-next,"; the
      // current title is added to it. Example: Left on the FAQ page logs "help-page-back,"
      // followed by the FAQ title text.
      dataContext.OnHelpPaddleButtonPressed += (HelpViewModel.HelpPaddleButtonPressed) (source =>
      {
        string str = source == "Left" ? "help-page-back," : "help-page-next,";
        string context = string.Format("{0}{1}", str, dataContext.TitleText);
        AnalyticsService?.AddButtonPressEvent("HelpPageChange", context);
      });
      // Without the macro service, StoreNumberText keeps its previous value.
      if (service != null)
        dataContext.StoreNumberText = service["StoreNumber"];
      dataContext.BackButtonText = Resources.back_button.ToUpper();
      dataContext.ContactText = Resources.contact_brarito_label;
      dataContext.PageCounterText = Resources.help_page_counter;
      dataContext.StoreNumberLabel = Resources.kiosk_id_label;
      dataContext.CloseButtonText = Resources.close_button;
      ServiceLocator.Instance.GetService<IConfigurationService>();
      // The info list is rebuilt with giftCardEnabled false, so BraritoCardTerms is always marked
      // not visible here. The button list decides independently from GiftCardsEnabled.
      HelpViewController.BuildHelpDocInfoList(false, dataContext);
      // Starts from the document recorded in the session, or from FAQs when there is no session or
      // help state.
      HelpDocuments helpDocuments = Session.Session.Instance?.HelpState?.CurrentHelpDocument ?? HelpDocuments.FAQs;
      // Built for the starting document so that document's own button is disabled.
      HelpViewController.BuildHelpDocButtons(parameters, dataContext, helpDocuments);
      dataContext.CurrentHelpDocument = helpDocuments;
      // Uses the indexer, so a document without an entry from BuildHelpDocInfoList throws here,
      // unlike the TryGetValue lookups in the button handler and SetTitle.
      dataContext.XpsDocument = HelpViewController.LoadXpsDocument(dataContext.HelpDocumentInfoList[helpDocuments]);
      HelpViewController.SetTitle(dataContext);
      // The contact text is shown only for FAQs and Mobile FAQs.
      dataContext.ShowContactText = helpDocuments == HelpDocuments.FAQs || dataContext.CurrentHelpDocument == HelpDocuments.MobileFAQs;
      HelpViewController.ConfigureTTS(dataContext);
      viewUserControl.DataContext = (object) dataContext;
      // The page is set last, after the model is attached to the control and its document is
      // loaded. Without session state it starts at 1.
      dataContext.CurrentHelpDocumentPage = Session.Session.Instance?.HelpState?.CurrentHelpDocumentPage ?? 1;
    }

    /// <summary>
    /// Replaces the button list on every call. Perks, FAQs, Terms and Privacy are always added.
    /// Brarito card terms depends on the GiftCardsEnabled setting, and the other buttons appear
    /// only when the resource bundle returns their configured document. Each button is disabled
    /// when it points at the document being shown: with FAQs current, only the FAQ button is
    /// disabled.
    /// </summary>
    private static void BuildHelpDocButtons(
      HelpViewControllerParameters parameters,
      HelpViewModel viewModel,
      HelpDocuments currentHelpDoc)
    {
      viewModel.ButtonList = new System.Collections.ObjectModel.ObservableCollection<HelpButtonData>();
      viewModel.ButtonList.Add(new HelpButtonData()
      {
        ButtonText = Resources.play_pass_button,
        DocumentToShow = HelpDocuments.Perks,
        IsEnabled = currentHelpDoc != HelpDocuments.Perks
      });
      viewModel.ButtonList.Add(new HelpButtonData()
      {
        ButtonText = Resources.faq_button,
        DocumentToShow = HelpDocuments.FAQs,
        IsEnabled = currentHelpDoc != HelpDocuments.FAQs
      });
      IResourceBundleService service = ServiceLocator.Instance.GetService<IResourceBundleService>();
      // Only the configured name is checked here; unlike LoadXpsDocument, there is no fallback to
      // the default name.
      if (service.GetResource(Configuration.Configuration.Instance.MobileFaqDocument) != null)
        viewModel.ButtonList.Add(new HelpButtonData()
        {
          ButtonText = Resources.mobile_faq_button,
          DocumentToShow = HelpDocuments.MobileFAQs,
          IsEnabled = currentHelpDoc != HelpDocuments.MobileFAQs
        });
      viewModel.ButtonList.Add(new HelpButtonData()
      {
        ButtonText = Resources.transaction_terms_button,
        DocumentToShow = HelpDocuments.Terms,
        IsEnabled = currentHelpDoc != HelpDocuments.Terms
      });
      // Depends only on the setting, not on whether the bundle has the document.
      if (Configuration.Configuration.Instance.GiftCardsEnabled)
        viewModel.ButtonList.Add(new HelpButtonData()
        {
          ButtonText = Resources.terms_brarito_card_button,
          DocumentToShow = HelpDocuments.BraritoCardTerms,
          IsEnabled = currentHelpDoc != HelpDocuments.BraritoCardTerms
        });
      if (service.GetResource(Configuration.Configuration.Instance.SubscriptionsDocument) != null)
        viewModel.ButtonList.Add(new HelpButtonData()
        {
          ButtonText = Resources.subscriptions_button,
          DocumentToShow = HelpDocuments.Subscriptions,
          IsEnabled = currentHelpDoc != HelpDocuments.Subscriptions
        });
      if (service.GetResource(Configuration.Configuration.Instance.BraritoPlusDocument) != null)
        viewModel.ButtonList.Add(new HelpButtonData()
        {
          ButtonText = Resources.brarito_plus_button,
          DocumentToShow = HelpDocuments.BraritoPlus,
          IsEnabled = currentHelpDoc != HelpDocuments.BraritoPlus
        });
      viewModel.ButtonList.Add(new HelpButtonData()
      {
        ButtonText = Resources.privacy_button,
        DocumentToShow = HelpDocuments.Privacy,
        IsEnabled = currentHelpDoc != HelpDocuments.Privacy
      });
      if (service.GetResource(Configuration.Configuration.Instance.CAPrivacyNoticeDocument) != null)
        viewModel.ButtonList.Add(new HelpButtonData()
        {
          ButtonText = Resources.ca_privacy_notice_button,
          DocumentToShow = HelpDocuments.CAPrivacyNotice,
          IsEnabled = currentHelpDoc != HelpDocuments.CAPrivacyNotice
        });
      if (service.GetResource(Configuration.Configuration.Instance.DoNotSellDocument) != null)
        viewModel.ButtonList.Add(new HelpButtonData()
        {
          ButtonText = Resources.do_not_sell_button,
          DocumentToShow = HelpDocuments.DoNotSell,
          IsEnabled = currentHelpDoc != HelpDocuments.DoNotSell
        });
    }

    /// <summary>
    /// Builds a new map on each call, with one entry per document. DocumentName comes from
    /// configuration, and DefaultDocumentName is the fixed name LoadXpsDocument tries when the
    /// first one fails. Dictionary.Add throws on a repeated key, so each document can be added only
    /// once.
    /// </summary>
    private static void BuildHelpDocInfoList(bool giftCardEnabled, HelpViewModel viewModel)
    {
      string perksDocument = Configuration.Configuration.Instance.PerksDocument;
      string faqDocument = Configuration.Configuration.Instance.FAQDocument;
      string mobileFaqDocument = Configuration.Configuration.Instance.MobileFaqDocument;
      string termsDocument = Configuration.Configuration.Instance.TermsDocument;
      string braritoCardDocument = Configuration.Configuration.Instance.BraritoCardDocument;
      string subscriptionsDocument = Configuration.Configuration.Instance.SubscriptionsDocument;
      string braritoPlusDocument = Configuration.Configuration.Instance.BraritoPlusDocument;
      string privacyDocument = Configuration.Configuration.Instance.PrivacyDocument;
      string privacyNoticeDocument = Configuration.Configuration.Instance.CAPrivacyNoticeDocument;
      string doNotSellDocument = Configuration.Configuration.Instance.DoNotSellDocument;
      viewModel.HelpDocumentInfoList = new Dictionary<HelpDocuments, HelpViewModel.HelpDocumentInfo>();
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.Perks, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = perksDocument,
        DefaultDocumentName = "document-perks",
        Title = Resources.play_pass_title,
        Visible = true,
        AnalyticsButtonName = "show_play_pass",
        AbeTitle = Resources.play_pass_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.FAQs, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = faqDocument,
        DefaultDocumentName = "document-faqs",
        Title = Resources.faq_title,
        Visible = true,
        AnalyticsButtonName = "show_faq",
        AbeTitle = Resources.faq_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.MobileFAQs, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = mobileFaqDocument,
        DefaultDocumentName = "document-mobile-faqs",
        Title = Resources.mobile_faq_title,
        Visible = true,
        AnalyticsButtonName = "show_mobile_faq",
        AbeTitle = Resources.mobile_faq_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.Terms, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = termsDocument,
        DefaultDocumentName = "document-terms",
        Title = Resources.terms_of_use_title,
        Visible = true,
        AnalyticsButtonName = "show_terms",
        AbeTitle = Resources.terms_of_use_title_abe
      });
      // Shares terms_of_use_title with Terms, so SetTitle shows the same title for both.
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.BraritoCardTerms, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = braritoCardDocument,
        DefaultDocumentName = "document-terms-brarito-card",
        Title = Resources.terms_of_use_title,
        Visible = giftCardEnabled,
        AnalyticsButtonName = "show_terms_brarito_card",
        AbeTitle = Resources.brarito_card_terms_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.Subscriptions, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = subscriptionsDocument,
        DefaultDocumentName = "document-subscriptions",
        Title = Resources.subscriptions_title,
        Visible = true,
        AnalyticsButtonName = "show_subscriptions",
        AbeTitle = Resources.subscriptions_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.BraritoPlus, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = braritoPlusDocument,
        DefaultDocumentName = "document-brarito-plus",
        Title = Resources.brarito_plus_title,
        Visible = true,
        AnalyticsButtonName = "show_brarito_plus",
        AbeTitle = Resources.brarito_plus_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.Privacy, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = privacyDocument,
        DefaultDocumentName = "document-privacy-policy",
        Title = Resources.privacy_policy_title,
        Visible = true,
        AnalyticsButtonName = "show_privacy",
        AbeTitle = Resources.privacy_policy_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.CAPrivacyNotice, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = privacyNoticeDocument,
        DefaultDocumentName = "document-ca-privacy-notice",
        Title = Resources.ca_privacy_notice_title,
        Visible = true,
        AnalyticsButtonName = "show_ca_privacy_notice",
        AbeTitle = Resources.ca_privacy_notice_title_abe
      });
      viewModel.HelpDocumentInfoList.Add(HelpDocuments.DoNotSell, new HelpViewModel.HelpDocumentInfo()
      {
        DocumentName = doNotSellDocument,
        DefaultDocumentName = "document-do-not-sell",
        Title = Resources.do_not_sell_title,
        Visible = true,
        AnalyticsButtonName = "show_do_not_sell",
        AbeTitle = Resources.do_not_sell_title_abe
      });
    }

    /// <summary>
    /// When the current document has no entry, TitleText keeps its old value.
    /// </summary>
    private static void SetTitle(HelpViewModel viewModel)
    {
      HelpViewModel.HelpDocumentInfo info = (HelpViewModel.HelpDocumentInfo) null;
      viewModel.HelpDocumentInfoList.TryGetValue(viewModel.CurrentHelpDocument, out info);
      if (info == null)
        return;
      viewModel.TitleText = info.Title;
    }

    /// <summary>
    /// Tries the configured name first, then the default name when the two differ, ignoring case.
    /// Each miss is logged. Returns null when the info is null, the bundle service is missing, or
    /// both names fail. Example: when the configured FAQ name is "document-faqs", there is only one
    /// attempt.
    /// </summary>
    private static XpsDocument LoadXpsDocument(
      HelpViewModel.HelpDocumentInfo helpDocumentInfo)
    {
      XpsDocument xps = (XpsDocument) null;
      if (helpDocumentInfo != null)
      {
        IResourceBundleService service = ServiceLocator.Instance.GetService<IResourceBundleService>();
        if (service != null)
        {
          xps = service.GetXpsDocument(helpDocumentInfo.DocumentName);
          if (xps == null)
          {
            LogHelper.Instance.Log("Unable to get Xps document {0}", (object) helpDocumentInfo.DocumentName);
            if (!helpDocumentInfo.DocumentName.Equals(helpDocumentInfo.DefaultDocumentName, StringComparison.CurrentCultureIgnoreCase))
            {
              xps = service.GetXpsDocument(helpDocumentInfo.DefaultDocumentName);
              if (xps == null)
                LogHelper.Instance.Log("Unable to get default Xps document {0}", (object) helpDocumentInfo.DefaultDocumentName);
            }
          }
        }
      }
      else
        LogHelper.Instance.Log("Help document info missing in LoadXpsDocument");
      return xps;
    }

    /// <summary>
    /// Null when there is no view control or its DataContext is not a HelpViewModel.
    /// </summary>
    private static HelpViewModel GetViewModel() => GetViewUserControl()?.DataContext as HelpViewModel;

    /// <summary>
    /// Does nothing unless the speech service exists and TTSEnabled is true. The speech control is
    /// made only when requested, and it gets GetViewModel, so it reads whatever model is on the
    /// control at that time.
    /// </summary>
    private static void ConfigureTTS(HelpViewModel viewModel)
    {
      ITextToSpeechService service = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      if (service == null || !service.TTSEnabled)
        return;
      viewModel.OnGetSpeechControl = (Func<Brarito.KioskEngine.ComponentModel.TextToSpeech.ISpeechControl>) (() => HelpViewTextToSpeech.GetSpeechControl(new Func<HelpViewModel>(HelpViewController.GetViewModel)));
    }

    internal static void LeaveHelpView()
    {
    }
  }
}
