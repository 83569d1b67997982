/*
 * Shows simple message and confirmation screens. Each Configure method sets the UI culture and, if
 * the caller gave no model, builds a default SimpleModel from resource strings. It then hands off
 * to ConfigureView, which copies the caller's actions onto the model and registers a routed
 * command for each action that is present. ConfigureView also binds the model to the current view,
 * can attach text-to-speech prompts, and reports a View analytics event. The shared button
 * handlers later read the current view's SimpleModel again. They report the button's analytics,
 * then run the matching action or fall back to ViewGoBackSafe. The email receipt screen starts an
 * ad impression when it builds its model, and leaving that screen records it.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Titles;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.Services.KioskClientService.Ads;
using Brarito.Rental.UI.Views;
using System;
using Brarito.Core;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// Every member is static, so all state lives on the SimpleModel bound to the current view and
    /// on the info objects passed in.
    /// </summary>
    public class SimpleViewController : BaseViewController
    {
        /// <summary>
        /// Shared wiring for every screen here; callers must have set info.Model first, because it
        /// is dereferenced without a null check.
        /// </summary>
        private static void ConfigureView(SimpleInfo info, bool useIdleTimer, Action<SpeechPart> ttsTextRefreshAction = null)
        {
            var userControl = GetViewUserControl();
            // With no view control, nothing is wired: no commands, no data context and no View
            // analytics.
            if (userControl == null)
            {
                return;
            }

            // The idle timer is stopped here and restarted only at the end, so when enabled it
            // runs only after the model is bound.
            if (useIdleTimer)
            {
                StopIdleTimer();
            }

            var model = info.Model;
            model.Info = info;
            model.CancelAction = info.CancelAction;
            model.ContinueAction = info.ContinueAction;
            model.OtherAction = info.OtherAction;
            if (info.CheckBoxChangedAction != null)
            {
                // The caller's checkbox callback is wrapped so ProcessWPFHit runs before it on
                // each toggle.
                model.CheckBoxChangedAction = isChecked =>
                {
                    ProcessWPFHit();
                    info.CheckBoxChangedAction(isChecked);
                };
            }

            if (model.CancelAction != null)
            {
                // Always enable with a cancel action (and Overriding any Button Analytics gesture)
                model.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(Commands.CancelButtonCommand, CancelButtonCommand_Execute);
            }

            if (model.ContinueAction != null)
            {
                // Always enable with a continue action (and Overriding any Button Analytics gesture)
                model.ContinueButtonCommand = DynamicRouting.RegisterRoutedCommand(Commands.ContinueButtonCommand, ContinueButtonCommand_Execute, ContinueButtonCommand_CanExecute);
            }

            if (model.OtherAction != null)
            {
                // Always Enable with an other action (and Overriding any Button Analytics gesture)
                model.OtherButtonCommand = DynamicRouting.RegisterRoutedCommand(Commands.OtherButtonCommand, OtherButtonCommand_Execute);
            }

            // Commands are assigned above before the model becomes the DataContext, so the view
            // gets a model whose command properties are already filled.
            userControl.DataContext = model;

            if (ttsTextRefreshAction != null)
            {
                // TTS is configured only when a refresh callback is passed, which only the two
                // perks screens do.
                ConfigureTTS(model, ttsTextRefreshAction);
            }

            if (useIdleTimer)
            {
                StartIdleTimer();
            }

            // The View analytics event fires after binding and only when a user control exists.
            InvokeAnalytics(model, AnalyticsTypes.View);
        }

        /// <summary>
        /// Shows a View using the one of the View Information
        /// objects (SimpleInfo in this case)
        /// </summary>
        public static void ConfigureTextView(SimpleInfo info)
        {
            // The culture is set before any resource string below is read.
            SetCurrentUICulture();

            if (info.Model == null)
            {
                info.Model = new SimpleModel
                {
                    ContinueButtonText = Resources.joined_texing_btn_text?.ToUpper(),
                    MessageText = Resources.joined_texing_message,
                    TitleText = Resources.joined_texing_title
                };
            }

            // A missing UseIdleTimer means true here, while every other screen in this class
            // defaults to false.
            ConfigureView(info, info.UseIdleTimer.HasValue ? info.UseIdleTimer.Value : true);
        }

        public static void ConfigureEmailReceiptView(EmailReceiptInfo info)
        {
            SetCurrentUICulture();

            if (info.Model == null)
            {
                // In ADA accessible mode no ad is fetched, so the banner is collapsed and
                // AdImpression stays null.
                var ad = ApplicationState.IsADAAccessible ? null : GetAd(AdLocation.EmailReceiptImage);
                info.Model = new SimpleModel
                {
                    ContinueButtonText = Resources.continue_button_mixed_case.ToUpper(),
                    CommentText = Resources.email_receipt_comment,
                    TitleText = Resources.email_receipt_title,
                    MessageText = info.EmailAddress,
                    BannerImage = ad?.Image,
                    BannerImageVisibility = ad != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed,
                    AdImpression = ad != null ? new AdImpression {Ad = ad, AdLocation = AdLocation.EmailReceiptImage } : null
                };
                // The impression starts only when an ad was found. It also starts only when this
                // method built the model; a model supplied by the caller is not touched.
                info?.Model?.AdImpression?.Start();
            }

            // The email receipt screen runs without the idle timer unless the caller asks for it.
            ConfigureView(info, info.UseIdleTimer.HasValue ? info.UseIdleTimer.Value : false);
        }

        public static void OnLeaveEmailReceiptView(IViewFrameInstance viewFrameInstance)
        {
            // The model is looked up by the frame's id, not as the current view. A missing model
            // or impression passes null to RecordAdImpression.
            var model = GetViewModel<SimpleModel>(viewFrameInstance.Id);
            RecordAdImpression(model?.AdImpression);
        }

        public static void ConfigureSonySweepstakesConfirmationView(SonySweepstakesConfirmationViewInfo info)
        {
            SetCurrentUICulture();

            if (info.Model == null)
            {
                if (info.ShowBraritoSweepstakes)
                {
                    info.Model = new SimpleModel
                    {
                        TitleText = !string.IsNullOrEmpty(info.EmailAddress) ? Resources.brarito_sweepstakes_confirmation_email_title_text : Resources.brarito_sweepstakes_confirmation_title_text,
                        MessageText = !string.IsNullOrEmpty(info.EmailAddress) ? string.Empty : Resources.sony_sweepstakes_confirmation_message_text,
                        ContinueButtonText = Resources.got_it_button.ToUpper(),
                        CommentText = !string.IsNullOrEmpty(info.EmailAddress) ? Resources.brarito_sweepstakes_confirmation_email_comment_text : Resources.brarito_sweepstakes_confirmation_comment_text
                    };
                }
                else
                {
                    info.Model = new SimpleModel
                    {
                        TitleText = !string.IsNullOrEmpty(info.EmailAddress) ? Resources.sony_sweepstakes_confirmation_email_title_text : Resources.sony_sweepstakes_confirmation_title_text,
                        MessageText = !string.IsNullOrEmpty(info.EmailAddress) ? string.Empty : Resources.sony_sweepstakes_confirmation_message_text,
                        ContinueButtonText = Resources.got_it_button.ToUpper(),
                        CommentText = !string.IsNullOrEmpty(info.EmailAddress) ? Resources.sony_sweepstakes_confirmation_email_comment_text : Resources.sony_sweepstakes_confirmation_comment_text
                    };
                }
            }

            ConfigureView(info, info.UseIdleTimer.HasValue ? info.UseIdleTimer.Value : false );
        }

        public static void OnLeaveSonySweepstakesConfirmationView(IViewFrameInstance viewFrameInstance)
        {

        }

        /// <summary>
        /// Only the message varies: NewMemberWorkflow gets the "don't forget" text, and every other
        /// context gets the standard already-member text.
        /// </summary>
        internal static void ConfigurePerksSignupAlreadymemberView(SimpleInfoWithSignUpFlow info)
        {
            SetCurrentUICulture();

            if (info.Model == null)
            {
                info.Model = new SimpleModel
                {
                    ContinueButtonText = Resources.continue_button_text,
                    MessageText = info.SignUpFlowContext == SignUpFlowContext.NewMemberWorkflow ?
                        Resources.perks_signup_already_member_dont_forget_message :
                        Resources.perks_signup_already_member_message,
                    TitleText = Resources.perks_signup_already_member_title,
                };
            }

            // The lambda captures this model, so it reads the texts each time the speech part
            // refreshes, not when it is created.
            var model = info.Model;
            Action<SpeechPart> ttsTextRefreshAction = (speechPart) =>
            {
                speechPart.Texts.Add(new TextPart { Text = model?.TitleText });
                speechPart.Texts.Add(new TextPart { Text = model?.MessageText });
                speechPart.Texts.Add(new TextPart { Text = "To continue press ENTER" });
                // ENTER runs ContinueButtonCommand, which ConfigureView sets only when
                // ContinueAction is non-null. The null-conditional call turns a missing command
                // into a no-op.
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Function = "TTSRepeatSpeechPart", Action = () => model?.ContinueButtonCommand?.Execute(null) });
                speechPart.Loop = true;
            };
            ConfigureView(info, info.UseIdleTimer.HasValue ? info.UseIdleTimer.Value : false, ttsTextRefreshAction);
        }

        /// <summary>
        /// The title, comment, footer and extra button all depend on the same two inputs:
        /// PerksDeclined and SignUpFlowContext.
        /// </summary>
        internal static void ConfigurePerksSignupAlreadymemberOptinView(PerksSignupAlreadyMemberOptInViewInfo info)
        {
            // Notify Session Singleton that we need the MarketingOptIn Text
            if (Session.Session.Instance?.BrowseState?.SignupFlowState != null)
            {
                // The flag is set only when the whole session chain exists; otherwise it is
                // skipped silently.
                Session.Session.Instance.BrowseState.SignupFlowState.MarketingOptInShown = true;
            }
            // True only for a declined perks signup in the NonBypassWorkFlow context. It is false
            // for NewMemberWorkflow even when PerksDeclined is set.
            var _perksDeclinedOptIn = info.PerksDeclined && info.SignUpFlowContext == SignUpFlowContext.NonBypassWorkFlow;

            SetCurrentUICulture();

            if (info.Model == null)
            {
                // The message rules are checked in order. NewMemberWorkflow comes first. Next,
                // declined in NonBypass formats the email into the declined message. Next, not
                // declined in NonBypass uses message2. Anything else gets the default. Example:
                // PerksDeclined=false in NonBypass gives message2, a null comment and a footer
                // with the email, but no other button. PerksDeclined=true in NonBypass gives the
                // declined title, message and comment, the legal other-button text and no footer.
                info.Model = new SimpleModel
                {
                    ContinueButtonText = Resources.perks_signup_already_member_optin_accept_button,
                    CancelButtonText = Resources.no_thanks_button_text,
                    MessageText = info.SignUpFlowContext == SignUpFlowContext.NewMemberWorkflow ? Resources.perks_signup_already_member_new_member_only_optin_message :
                                    _perksDeclinedOptIn ? string.Format(Resources.perks_declined_optin_message, info.EmailAddress) :
                                    !info.PerksDeclined && info.SignUpFlowContext == SignUpFlowContext.NonBypassWorkFlow ? Resources.perks_signup_already_member_optin_message2
                                    : Resources.perks_signup_already_member_optin_message,
                    TitleText = _perksDeclinedOptIn ? Resources.perks_declined_optin_title
                                : Resources.perks_signup_already_member_optin_title,

                    CommentText = _perksDeclinedOptIn ? Resources.perks_declined_optin_comment :
                                    !info.PerksDeclined && info.SignUpFlowContext == SignUpFlowContext.NonBypassWorkFlow ? null:
                                    Resources.perks_signup_already_member_optin_comment,
                    FooterText = !info.PerksDeclined && info.SignUpFlowContext == SignUpFlowContext.NonBypassWorkFlow ? 
                        string.Format(Resources.perks_signup_already_member_optin_footer, info.EmailAddress) : null,
                    OtherButtonText = _perksDeclinedOptIn ? Resources.perks_declined_optin_legal : null
                };
            }

            var model = info.Model;
            Action<SpeechPart> ttsTextRefreshAction = (speechPart) =>
            {
                // The comment is spoken before the title, and null texts such as a missing footer
                // are still added as parts.
                speechPart.Texts.Add(new TextPart { Text = model?.CommentText });
                speechPart.Texts.Add(new TextPart { Text = model?.TitleText });
                speechPart.Texts.Add(new TextPart { Text = model?.MessageText });
                speechPart.Texts.Add(new TextPart { Text = model?.FooterText });
                speechPart.Texts.Add(new TextPart { Text = "To accept press ENTER" });
                speechPart.Texts.Add(new TextPart { Text = "To go back press CANCEL" });
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "ENTER", Function = "TTSRepeatSpeechPart", Action = () => model?.ContinueButtonCommand?.Execute(null) });
                // CANCEL runs CancelButtonCommand, which exists only if the caller supplied a
                // CancelAction.
                speechPart.Events.Add(new MapKeyPressToAction { KeyCode = "CANCEL", Function = "TTSRepeatSpeechPart", Action = () => model?.CancelButtonCommand?.Execute(null) });
                speechPart.Loop = true;
            };

            ConfigureView(info, info.UseIdleTimer.HasValue ? info.UseIdleTimer.Value : false, ttsTextRefreshAction);
        }

        /// <summary>
        /// A null model, a null Info or a missing AnalyticsAction all make this a no-op.
        /// </summary>
        private static void InvokeAnalytics(SimpleModel model, AnalyticsTypes analyticsType)
        {
            if (model != null)
            {
                model.Info?.AnalyticsAction?.Invoke(analyticsType);
            }
        }

        /// <summary>
        /// The three button handlers share one pattern: stop the idle timer, report analytics, then
        /// run the action or go back. ProcessWPFHit runs last in every case, and the idle timer is
        /// not restarted here.
        /// </summary>
        public static void OtherButtonCommand_Execute()
        {
            StopIdleTimer();

            // With no id, this reads the model of whatever view is current when the button fires.
            var model = GetViewModel<SimpleModel>();
            InvokeAnalytics(model, AnalyticsTypes.ButtonOther);
            if (model?.OtherAction != null)
            {
                model.OtherAction.Invoke();
            }
            else
            {
                // If the action is missing, the handler does not throw; it navigates back and
                // passes this message along.
                OrchestrationService.ViewGoBackSafe("Problem: SimpleModel.OtherAction was not set", false);
            }
            ProcessWPFHit();
        }

        public static void CancelButtonCommand_Execute()
        {
            StopIdleTimer();

            var model = GetViewModel<SimpleModel>();
            InvokeAnalytics(model, AnalyticsTypes.ButtonCancel);
            if (model?.CancelAction != null)
            {
                model.CancelAction.Invoke();
            }
            else
            {
                // Same fallback as the other buttons: a missing CancelAction sends the user back
                // with this message.
                OrchestrationService.ViewGoBackSafe("Problem: SimpleModel.CancelAction was not set", false);
            }
            ProcessWPFHit();
        }

        public static void ContinueButtonCommand_Execute()
        {
            StopIdleTimer();

            var model = GetViewModel<SimpleModel>();
            InvokeAnalytics(model, AnalyticsTypes.ButtonContinue);
            if (model?.ContinueAction != null)
            {
                model.ContinueAction.Invoke();
            }
            else
            {
                // ContinueAction is normally present, since the command is registered only when it
                // is set; this branch covers a model that changed afterwards.
                OrchestrationService.ViewGoBackSafe("Problem: SimpleModel.ContinueAction was not set", false);
            }
            ProcessWPFHit();
        }

        /// <summary>
        /// If the model is configured to have a CheckBox
        /// then make it executable only if the value is
        /// set to checked = true
        ///
        /// Otherwise make it always executable
        /// </summary>
        private static bool ContinueButtonCommand_CanExecute()
        {
            // With no checkbox callback, or with no model at all, Continue is always enabled.
            // Example: a model with a checkbox callback and CheckboxChecked=false returns false.
            var model = GetViewModel<SimpleModel>();
            return model?.CheckBoxChangedAction == null || model.CheckboxChecked;
        }

        /// <summary>
        /// Nothing is attached when the TTS service is absent or disabled, or when the model is
        /// null. The speech control is built lazily through the model's factory.
        /// </summary>
        private static void ConfigureTTS(SimpleModel viewModel, Action<SpeechPart> speechPartRefreshAction)
        {
            var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (textToSpeechService != null && textToSpeechService.TTSEnabled && viewModel != null)
            {
                // Each call to the factory builds a fresh control and speech part around the same
                // refresh callback.
                viewModel.ProcessGetSpeechControl = () =>
                {
                    var customSpeechControl = new SpeechControl { Name = "tts_simple_view" };

                    // A single looping part holds all the prompts; StartPause is 250 and EndPause
                    // is 10000.
                    var IntroSpeechPart = new SpeechPart { Name = "Intro", Loop = true, StartPause = 250, EndPause = 10000 };
                    IntroSpeechPart.Refresh = () =>
                    {
                        // Clearing first stops repeated refreshes from adding the texts and key
                        // mappings again.
                        IntroSpeechPart.Clear();
                        speechPartRefreshAction(IntroSpeechPart);
                    };
                    customSpeechControl.SpeechParts.Add(IntroSpeechPart);

                    var index = 0;
                    // Parts are numbered from 0 in list order, so the single Intro part gets
                    // sequence 0.
                    customSpeechControl.SpeechParts.ForEach(x => x.Sequence = index++);

                    return customSpeechControl;
                };
            }
        }
    }
}
