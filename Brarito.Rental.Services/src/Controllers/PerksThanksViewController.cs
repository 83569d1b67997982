/*
 * Shows a reusable thanks screen whose title, message, comment, image, continue action and
 * analytics callback all come from the PerksThanksInfo supplied by the caller. ConfigureView fills
 * the model, attaches a speech builder when text-to-speech is enabled and binds it. The Continue
 * command runs OKButtonClickedAction, which reads the model back from the view. It reports a
 * Continue event through the caller's callback, then runs the caller's action, or navigates back
 * if none was given. In speech mode the screen reads the same text aloud and maps Enter to the
 * same command.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace Brarito.Rental.Services.Controllers
{
  internal class PerksThanksViewController : BaseViewController
  {
    /// <summary>
    /// Configures the generic perks thanks view, which is used for several different flows
    /// </summary>
    public static void ConfigureView(PerksThanksInfo info)
    {
      FrameworkElement view = GetViewUserControl();
      // Without a view control, nothing is populated or bound.
      if (view is null)
      {
        return;
      }

      OrchestrationService.SetCurrentUICulture();
      PerksThanksViewModel viewModel = new PerksThanksViewModel();
      PopulateModel(viewModel, info);

      ConfigureTTS(viewModel);

      view.DataContext = viewModel;
    }

    /// <summary>
    /// Changes the field and button text and actions according to the requested data
    /// </summary>
    private static void PopulateModel(PerksThanksViewModel viewModel, PerksThanksInfo info)
    {
      // The caller's actions are stored on the model because the static click handler has no other
      // way to reach them; it reads them back from the bound view model.
      viewModel.ContinueAction = info.ContinueAction;
      viewModel.AnalyticsAction = info.AnalyticsAction;
      viewModel.ContinueButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), () => OKButtonClickedAction());
      viewModel.ContinueButtonText = Resources.continue_button_mixed_case;

      viewModel.TitleText = info.TitleText;
      viewModel.CommentText = info.CommentText;
      viewModel.MessageText = info.MessageText;

      // Any image type other than Success falls to the default and shows the member icon.
      switch (info.TopImage)
      {
        default:
          viewModel.DisplayImage = new BitmapImage(new Uri("pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/member-icon.png"));
          break;

        case PerksThanksInfo.ImageType.Success:
          viewModel.DisplayImage = new BitmapImage(new Uri("pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/done-icon.png"));
          break;
      }

      // When the icons are not requested, their visibility, texts and the title margin keep the
      // model's initial values.
      if (info.ShowPerksIcons)
      {
        viewModel.PerksIconsVisibility = Visibility.Visible;
        viewModel.PerksFreeRentalText = Resources.perks_thanks_free_rental_icon_text;
        viewModel.PerksDealsText = Resources.offer_info_special_deals;
        viewModel.PerksBdayGiftText = Resources.offer_info_bday_gift;
        // The title gets a top margin of 36 only when the icons are shown.
        viewModel.TitleMargin = new Thickness(0, 36, 0, 0);
      }
    }

    /// <summary>
    /// Executes the action that is passed into this controller by the launching flow
    /// </summary>
    private static void OKButtonClickedAction()
    {
      // The model is looked up at click time. If it is null, analytics is skipped and the else
      // branch navigates back.
      PerksThanksViewModel viewModel = GetViewModel<PerksThanksViewModel>();
      InvokeAnalytics(viewModel, AnalyticsTypes.Continue);
      if (viewModel?.ContinueAction != null)
      {
        viewModel.ContinueAction.Invoke();
      }
      else
      {
        // When the caller gave no continue action, the screen navigates back so that it does not
        // stall.
        OrchestrationService.ViewGoBackSafe("Problem: PerksThanksViewModel.ContinueAction was not set");
      }
      // This runs after either branch.
      ProcessWPFHit();
    }

    private static void InvokeAnalytics(PerksThanksViewModel model, AnalyticsTypes analyticsType)
    {
      if (model is null)
      {
        return;
      }

      // A null AnalyticsAction makes this a no-op.
      model.AnalyticsAction?.Invoke(analyticsType);
    }

    /// <summary>
    /// Configures the TTS portion of the view
    /// </summary>
    private static void ConfigureTTS(PerksThanksViewModel viewModel)
    {
      ITextToSpeechService ttsService = Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
      if (ttsService?.TTSEnabled == true && viewModel != null)
      {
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

          part.Refresh = () =>
          {
            part.Clear();
            // The spoken text comes from the model, so it matches what the caller put on screen.
            part.Texts.Add(new TextPart { Text = viewModel?.TitleText });
            part.Texts.Add(new TextPart { Text = viewModel?.MessageText });
            if (viewModel.PerksIconsVisibility == Visibility.Visible)
            {
              // The benefits sentence is read only when the icons are visible. For example, the
              // texts A, B and C give "Your benefits include: A, B, and C".
              part.Texts.Add(new TextPart { Text = "Your benefits include: " + viewModel.PerksFreeRentalText + ", " + viewModel.PerksDealsText + ", and " + viewModel.PerksBdayGiftText });
            }
            part.Texts.Add(new TextPart { Text = viewModel?.CommentText });
            part.Texts.Add(new TextPart { Text = "To continue press ENTER" });
            // Enter runs the same Continue command as the button.
            part.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Function = "TTSRepeatSpeechPart", Action = () => viewModel?.ContinueButtonCommand?.Execute(null) });
            part.Loop = true;
          };

          speechControl.SpeechParts.Add(part);

          // Set the Sequence values
          int sequenceValue = 0;
          speechControl.SpeechParts.ForEach(x => x.Sequence = sequenceValue++);

          return speechControl;
        };
      }
    }
  }
}
