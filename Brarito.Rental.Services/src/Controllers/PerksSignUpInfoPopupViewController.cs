/*
 * Builds and binds the view model for the points sign-up info popup, then starts the idle timer.
 * ConfigureView routes the OK command to OKButtonClickedAction, which records a button-press event
 * and navigates back. A marketing configuration flag chooses between two sets of earn and use
 * text. The session's point balance is shown only when it is known. When the recommended titles
 * popup is anywhere on the view stack, the OK button becomes a left-aligned back button. With
 * text-to-speech enabled, Enter and Cancel run the same OK command.
 */
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.KioskCustomer;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace Brarito.Rental.Services.Controllers
{
  /// <summary>
  ///  Controller for the <see cref="PerksSignUpInfoPopupView"/>
  /// </summary>
  public class PerksSignUpInfoPopupViewController : BaseViewController
  {
    public static void ConfigureView()
    {
      FrameworkElement view = GetViewUserControl();
      // When no view control is resolved, nothing is configured and the idle timer is not started.
      if (view is null)
      {
        return;
      }
      // The culture is set before any resource strings are read below, so the populated text
      // follows it.
      OrchestrationService.SetCurrentUICulture();
      // The button and both speech key mappings execute this routed command, so they all end in
      // OKButtonClickedAction.
      PerksSignUpInfoPopupViewModel viewModel = new PerksSignUpInfoPopupViewModel()
      {
        OKButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => OKButtonClickedAction())
      };

      PopulateModelText(viewModel);

      ConfigureTTS(viewModel);

      // The DataContext is assigned only after the model's text and speech builder are filled in.
      view.DataContext = viewModel;

      StartIdleTimer(false);
    }

    /// <summary>
    /// Configures the text items of the view model
    /// </summary>
    private static void PopulateModelText(PerksSignUpInfoPopupViewModel viewModel)
    {
      viewModel.TitleText = Resources.perks_signup_info_title;
      viewModel.EarnHeading = Resources.perks_signup_info_earn_header;
      viewModel.UseHeading = Resources.perks_signup_info_use_header;
      // When the flag is on, the screen shows two earn lines and one use line. The third earn line
      // and the second use line are set to empty, and the fourth earn line is collapsed.
      if ( Configuration.Configuration.Instance.KioskSession.MarketingGeneral.DisplayUpdatedPerksPoints )
      {
        viewModel.EarnOption1Desc = Resources.perks_signup_info_earn_desc_1_updated;
        viewModel.EarnOption2Desc = Resources.perks_signup_info_earn_desc_2_updated;
        viewModel.EarnOption3Desc = string.Empty;
        viewModel.EarnOption4Desc = string.Empty;
        viewModel.EarnOption4DescVisibility = Visibility.Collapsed;
        viewModel.UseOption1Desc = Resources.perks_signup_info_use_desc_1_updated;
        viewModel.UseOption2Desc = string.Empty;
        viewModel.VisitHeading = Resources.perks_signup_info_visit_header_updated;
      }
      else
      {
        // Each line joins a description and a points string with " = ". For example, the
        // description "Rent a title" and the points "100 points" give "Rent a title = 100 points".
        viewModel.EarnOption1Desc = string.Format(Resources.perks_signup_info_earn_desc_1 + " = " + Resources.perks_signup_info_earn_points_1);
        viewModel.EarnOption2Desc = string.Format(Resources.perks_signup_info_earn_desc_2 + " = " + Resources.perks_signup_info_earn_points_2);
        viewModel.EarnOption3Desc = string.Format(Resources.perks_signup_info_earn_desc_3 + " = " + Resources.perks_signup_info_earn_points_3);
        viewModel.EarnOption4Desc = string.Format(Resources.perks_signup_info_earn_desc_4 + " = " + Resources.perks_signup_info_earn_points_4);
        viewModel.EarnOption4DescVisibility = Visibility.Visible;
        viewModel.UseOption1Desc = string.Format(Resources.perks_signup_info_use_desc_1 + " = " + Resources.perks_signup_info_use_points_1);
        viewModel.UseOption2Desc = string.Format(Resources.perks_signup_info_use_desc_2 + " = " + Resources.perks_signup_info_use_points_2);
        viewModel.VisitHeading = Resources.perks_signup_info_visit_header;
      }

      // Any missing link in the session chain yields null. A balance of 0 is not null, so it still
      // shows the header.
      int? balance = Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.PointsBalance;
      // The balance fills the header's placeholder; for example, 2500 is formatted into the
      // balance header string. When the balance is null, the header is empty.
      viewModel.BalanceHeading = balance != null ? string.Format(Resources.perks_signup_info_balance_header, balance) : string.Empty;

      var viewService = Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.IViewService>();
      // The check searches the whole view stack, not just its top. Comparing to true turns a
      // missing view service, stack or frame into false.
      bool executedFromRecommendationPopup = viewService?.Stack?.Any(vfi => vfi?.ViewFrame?.ViewName == "recommended_titles_popup_view") == true;

      viewModel.OKButtonText = executedFromRecommendationPopup
          ? Resources.back_button.ToUpper()
          : Resources.okay.ToUpper();

      // The left alignment goes together with the back-button text; the OK case is centred.
      viewModel.OKButtonHorizontalAlignment = executedFromRecommendationPopup
          ? HorizontalAlignment.Left
          : HorizontalAlignment.Center;
    }

    private static void OKButtonClickedAction()
    {
      // The null-conditional call skips analytics when the service is absent, but navigation still
      // happens.
      AnalyticsService?.AddButtonPressEvent("PerksSignupInfoPopupOK");

      OrchestrationService.ViewGoBackSafe("PerksSignupInfoView OK");
    }

    /// <summary>
    /// Configures the TTS portion of the view
    /// </summary>
    private static void ConfigureTTS(PerksSignUpInfoPopupViewModel viewModel)
    {
      KioskEngine.ComponentModel.ITextToSpeechService ttsService = Core.ServiceLocator.Instance.GetService<KioskEngine.ComponentModel.ITextToSpeechService>();
      // When the service is absent or text-to-speech is disabled, ProcessGetSpeechControl is left
      // unset.
      if (ttsService?.TTSEnabled == true && viewModel != null)
      {
        // Each call of this delegate builds a new speech control with a single looping part.
        viewModel.ProcessGetSpeechControl = () =>
        {
          SpeechControl speechControl = new SpeechControl
          {
            Name = "tts_perks_sign_up_info_view"
          };

          SpeechPart part = new SpeechPart
          {
            Name = "Intro",
            Loop = true,
            StartPause = 250,
            EndPause = 10000
          };

          // Refresh begins with part.Clear() and then adds every event and text again, so each
          // refresh rebuilds the part from the same fixed list.
          part.Refresh = () =>
          {
            part.Clear();
            // Cancel and Enter both run the OK command, which gives the same result as tapping the
            // button.
            part.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Action = () => viewModel?.OKButtonCommand.Execute(null) });
            part.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Action = () => viewModel?.OKButtonCommand.Execute(null) });

            // The spoken lines are fixed literals. They do not follow the resource strings, the
            // culture or the points flag used for the on-screen text.
            part.Texts.Add(new TextPart { Text = "To go back the previous screen press Enter or Cancel."});
            part.Texts.Add(new TextPart { Text = "How points work: You can earn points by performing the following actions"});
            part.Texts.Add(new TextPart { Text = "Renting a DVD will earn 125 points per night"});
            part.Texts.Add(new TextPart { Text = "Renting a Blu-Ray will earn 125 points per night"});
            part.Texts.Add(new TextPart { Text = "Buying a used disc will earn points per $1 spent"});
            part.Texts.Add(new TextPart { Text = "Renting an On Demand title will earn at least 125 points per transaction"});
            part.Texts.Add(new TextPart { Text = "You can use your points to get free rentals"});
            part.Texts.Add(new TextPart { Text = "Use 1500 points per night to get a free 1-night DVD rental"});
            part.Texts.Add(new TextPart { Text = "Use 1750 points per night to get a free 1-night Blu-ray rental"});
          };

          speechControl.SpeechParts.Add(part);

          // Set the Sequence values
          int sequenceValue = 0;
          // Parts are numbered in list order starting at 0 by post-increment, so the single part
          // gets Sequence 0.
          speechControl.SpeechParts.ForEach(x => x.Sequence = sequenceValue++);

          return speechControl;
        };
      }
    }
  }
}
