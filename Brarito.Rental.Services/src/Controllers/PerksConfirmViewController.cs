/*
 * Shows a confirmation screen for a sign-up offer. ConfigureView records in the session's sign-up
 * flow state that the offer was presented. It builds a view model whose accept, back and terms
 * commands record an analytics event and then call actions the caller supplied in
 * PerksConfirmViewParameters. Titles, messages, button labels, legal text and title style are
 * chosen by the sign-up flow context and the UI culture. When text-to-speech is enabled, a spoken
 * script maps the Enter, Cancel and Tab keys to those same commands, so keyboard and touch take
 * one path. The terms command opens a help view whose back action returns here.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using System;
using System.Windows;

namespace Brarito.Rental.Services.Controllers
{
  public class PerksConfirmViewController : BaseViewController
  {
      /// <summary>
      /// The name the view is shown by.
      /// </summary>
      public const string ViewName = "perks_confirm_view";

    public static void ConfigureView(PerksConfirmViewParameters parameters)
    {
      FrameworkElement viewUserControl = GetViewUserControl();
      // With no view control, nothing is configured and the presented flag is not set.
      if (viewUserControl == null)
        return;
      // The flag is set only when the session, its browse state and its sign-up flow state all
      // exist; otherwise it is silently skipped.
      if (Session.Session.Instance?.BrowseState?.SignupFlowState != null)
        Session.Session.Instance.BrowseState.SignupFlowState.WasPerksSignupOfferPresented = true;
      OrchestrationService.SetCurrentUICulture();
      // The commands capture the parameters object, so its actions and idle timer name are read
      // when a button is pressed, not now.
      PerksConfirmViewModel viewModel = new PerksConfirmViewModel()
      {
        AcceptButtonCommand = DynamicRouting.RegisterRoutedCommand<DynamicRoutedCommand>(new DynamicRoutedCommand(), (Action) (() => PerksConfirmViewController.AcceptButtonClickedAction(parameters.AcceptAction)), (Func<bool>) null),
        BackButtonCommand = DynamicRouting.RegisterRoutedCommand<DynamicRoutedCommand>(new DynamicRoutedCommand(), (Action) (() => PerksConfirmViewController.BackButtonClickedAction(parameters.CancelAction)), (Func<bool>) null),
        TermsButtonCommand = DynamicRouting.RegisterRoutedCommand<DynamicRoutedCommand>(new DynamicRoutedCommand(), (Action) (() => PerksConfirmViewController.TermsButtonClickedAction(parameters.IdleTimerName)), (Func<bool>) null)
      };
      // The UI culture is set above so that the resource strings read here come back in the
      // current language.
      PerksConfirmViewController.PopulateModelText(viewModel, parameters.EmailAddress, parameters.SignUpFlowContext, viewUserControl);
      PerksConfirmViewController.ConfigureTTS(viewModel, parameters.EmailAddress);
      viewUserControl.DataContext = (object) viewModel;
    }

    /// <summary>
    /// The idle timer is stopped before the help view opens, and the name is passed on to that
    /// view; its back action records an event and navigates back to this screen.
    /// </summary>
    private static void TermsButtonClickedAction(string idleTimerName)
    {
      Brarito.Core.ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("PerksConfirmTermsButton");
      StopIdleTimer();
      HelpViewController.ShowJoinPerks((Action) (() =>
      {
        Brarito.Core.ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("HelpBack");
        OrchestrationService.ViewGoBackSafe("Help back", false);
      }), idleTimerName);
    }

    private static void AcceptButtonClickedAction(Action acceptAction)
    {
      Brarito.Core.ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("PerksConfirmAcceptAndSignUpButton");
      // A null accept action still records the analytics event but does nothing else; the back
      // button follows the same rule.
      if (acceptAction == null)
        return;
      acceptAction();
    }

    private static void PopulateModelText(
      PerksConfirmViewModel viewModel,
      string emailAddress,
      SignUpFlowContext signUpFlowContext,
      FrameworkElement viewUserControl)
    {
      // Both marketing contexts, MarketingPerks1 and MarketingPerks2, use the sign-up wording here
      // and in the message, back button and legal text; any other context gets the default
      // wording.
      viewModel.TitleText = signUpFlowContext == SignUpFlowContext.MarketingPerks1 || signUpFlowContext == SignUpFlowContext.MarketingPerks2 ? Resources.perks_confirm_score_a_free_1_title_text : Resources.perks_confirm_title_text;
      // The _40 style key is used only when the culture is Spanish and the context is one of the
      // two marketing contexts; every other case uses the _50 key.
      viewModel.TitleStyle = WPFFunctions.GetStyle(viewUserControl, !OrchestrationService.IsCultureSpanish() || signUpFlowContext != SignUpFlowContext.MarketingPerks1 && signUpFlowContext != SignUpFlowContext.MarketingPerks2 ? "font_museo_slab_900_50" : "font_museo_slab_900_40");
      // The email address fills the placeholder of whichever message resource was chosen.
      viewModel.MessageText = string.Format(signUpFlowContext == SignUpFlowContext.MarketingPerks1 || signUpFlowContext == SignUpFlowContext.MarketingPerks2 ? Resources.perks_confirm_sign_up_message_text : Resources.perks_confirm_message_text, emailAddress);
      viewModel.TermsText = Resources.perks_confirm_terms_text;
      viewModel.AcceptButtonText = Resources.perks_confirm_accept_button_text;
      viewModel.BackButtonText = signUpFlowContext == SignUpFlowContext.MarketingPerks1 || signUpFlowContext == SignUpFlowContext.MarketingPerks2 ? Resources.no_thanks_button : Resources.back_button;
      viewModel.TermsButtonText = Resources.terms_link_text;
      // Legal text is null outside the marketing contexts; inside them, a configuration flag
      // chooses between the updated and the regular legal text.
      viewModel.LegalText = signUpFlowContext == SignUpFlowContext.MarketingPerks1 || signUpFlowContext == SignUpFlowContext.MarketingPerks2 ? (Configuration.Configuration.Instance.KioskSession.MarketingGeneral.DisplayUpdatedPerksPoints ? Resources.sign_in_legal_text_updated : Resources.sign_in_legal_text) : null;
    }

    private static void BackButtonClickedAction(Action cancelAction)
    {
      Brarito.Core.ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("PerksConfirmBackButton");
      if (cancelAction == null)
        return;
      cancelAction();
    }

    private static void ConfigureTTS(PerksConfirmViewModel viewModel, string email)
    {
      ITextToSpeechService service = Brarito.Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
      // Without an enabled speech service the factory stays unset, so the view has no speech
      // control.
      if (service == null || !service.TTSEnabled || viewModel == null)
        return;
      // Each call of this factory builds a fresh speech control around the captured view model and
      // email.
      viewModel.ProcessGetSpeechControl = (Func<ISpeechControl>) (() =>
      {
        SpeechControl speechControl = new SpeechControl()
        {
          Name = "tts_perks_sign_up_info_view"
        };
        SpeechPart speechPart = new SpeechPart()
        {
          Name = "Intro",
          Loop = true,
          StartPause = 250,
          EndPause = 10000
        };
        // Refresh clears the part before adding its events and texts, so refreshing again does not
        // duplicate key mappings or spoken lines.
        speechPart.Refresh = (Action) (() =>
        {
          speechPart.Clear();
          MapKeyPressToAction cancelKeyAction = new MapKeyPressToAction();
          ((SpeechPartEvent) cancelKeyAction).KeyCode = "CANCEL";
          // Keys run the same commands as the on-screen buttons, so analytics and the caller's
          // actions fire exactly as they would on a touch.
          cancelKeyAction.Action = (Action) (() => viewModel?.BackButtonCommand.Execute((object) null));
          speechPart.Events.Add((ISpeechPartEvent) cancelKeyAction);
          MapKeyPressToAction enterKeyAction = new MapKeyPressToAction();
          ((SpeechPartEvent) enterKeyAction).KeyCode = "ENTER";
          enterKeyAction.Action = (Action) (() => viewModel?.AcceptButtonCommand.Execute((object) null));
          speechPart.Events.Add((ISpeechPartEvent) enterKeyAction);
          MapKeyPressToAction tabKeyAction = new MapKeyPressToAction();
          ((SpeechPartEvent) tabKeyAction).KeyCode = "TAB";
          tabKeyAction.Action = (Action) (() => viewModel?.TermsButtonCommand.Execute((object) null));
          speechPart.Events.Add((ISpeechPartEvent) tabKeyAction);
          speechPart.Texts.Add((ITextPart) new TextPart() { Text = "Just to confirm." });
          // The email is spoken exactly as passed in; a null email leaves only the leading words.
          speechPart.Texts.Add((ITextPart) new TextPart() { Text = "Sign up using " + email });
          speechPart.Texts.Add((ITextPart) new TextPart() { Text = "By pressing enter to Accept & Sign Up you are agreeing to the Rewards Terms, Brarito Terms of Use, Privacy Policy and also to get Brarito emails and special offers. Payment card required to use Brarito Perks Points." });
          speechPart.Texts.Add((ITextPart) new TextPart() { Text = "To Accept and Sign Up press Enter." });
          speechPart.Texts.Add((ITextPart) new TextPart() { Text = "To go back the previous screen press Cancel." });
          speechPart.Texts.Add((ITextPart) new TextPart() { Text = "To hear the rewards terms, press tab." });
        });
        speechControl.SpeechParts.Add((ISpeechPart) speechPart);
        int i = 0;
        // Numbers the parts in list order starting at 0; with the single part here, its Sequence
        // is 0.
        speechControl.SpeechParts.ForEach((Action<ISpeechPart>) (x => x.Sequence = i++));
        return speechControl;
      });
    }
  }
}
