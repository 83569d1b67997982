/*
 * Runs an on-screen keyboard view. ConfigureView takes a KeyboardInfo and either reuses a model
 * and logic pair stored on it earlier or builds a new pair wired to this controller's static
 * handlers. It then applies any initial error, binds the model to the view and runs a per-mode
 * Init method that fills in texts and may start an idle timer. ClosingView removes the keyboard
 * idle timer and stores the live model and logic back on the KeyboardInfo, so the next
 * ConfigureView with that same object reuses them. The handlers look up the logic from the current
 * view model each time they run and forward to the matching callback on KeyboardInfo.
 */
using System;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers;

/// <summary>
/// Stateless static controller; all state lives in the KeyboardInfo parameter, the view's model and
/// the orchestration service's named timers.
/// </summary>
public class KeyboardViewController : BaseViewController
{
    /// <summary>
    /// Builds or restores the keyboard model for the view, then specialises it by keyboard mode.
    /// Returns early, changing nothing, when no view control is found.
    /// </summary>
    public static void ConfigureView(object parameter)
    {
        KeyboardInfo viewInfo = parameter as KeyboardInfo;
        KeyboardControl view = (KeyboardControl) GetViewUserControl();
        if (view == null)
            return;
        // Any running idle timer is stopped here; the per-mode Init methods restart one for most
        // modes, but PerksSignup and BraritoPlusSignup start none.
        StopIdleTimer();
        BaseViewController.SetCurrentUICulture();
        // The view's mode overwrites the one carried in KeyboardInfo, so the switch below follows
        // the view rather than the caller.
        viewInfo.KeyboardMode = view.KeyboardMode;
        KeyboardModel keyboardModel;
        KeyboardLogic logic;
        // Reuse happens only when both a model and a logic were saved by ClosingView; if only one
        // of them is present, a fresh pair is built.
        if (viewInfo.keyboardModel != null && viewInfo.keyboardLogic != null)
        {
            keyboardModel = viewInfo.keyboardModel;
            logic = viewInfo.keyboardLogic;
        }
        else
        {
            // A new model starts from the caller's text, in email mode with caps lock off.
            keyboardModel = new KeyboardModel()
            {
                KeyboardText = viewInfo.KeyboardText
            };
            keyboardModel.KeyEmailMode = true;
            keyboardModel.KeyboardCapLock = false;
            keyboardModel.BackButtonText = Resources.keyboard_back_button_text;
            keyboardModel.SpaceButtonText = Resources.keyboard_space_button_text;
            keyboardModel.ClearButtonText = Resources.keyboard_clear_button_text;
            keyboardModel.SymbolsButtonText = Resources.keyboard_symbols_btn_text;
            // This is a static property, so every KeyboardLogic instance shares this one
            // stop-timer callback.
            KeyboardLogic.StopIdleTimerAction = (Action) (() => BaseViewController.StopIdleTimer());
            // Each callback goes through a static handler that resolves the logic again at call
            // time instead of capturing this instance.
            logic = new KeyboardLogic(keyboardModel)
            {
                Instructions = true,
                ForgotPasswordAction = (Action) (() => KeyboardViewController.ProcessForgotPasswordAction()),
                CancelAction = (Action) (() => KeyboardViewController.ProcessCancelAction()),
                ContinueAction = (Action<string>) (keyboardText => KeyboardViewController.ProcessContinueAction(keyboardText)),
                ContinueCodeAction = (Action<string, System.Security.SecureString>) ((keyboardText, keyboardCode) => KeyboardViewController.ProcessEmailCodeAction(keyboardText, keyboardCode))
            };
            logic.KeyboardInfo = viewInfo;
            logic.KeyboardMode = viewInfo.KeyboardMode;
            logic.IsValidEntry = viewInfo.IsValidEntry;
            logic.IsValidEntries = viewInfo.IsValidEntries;
            logic.KeyboardTextMaxLength = viewInfo.MaxLength;
            // The model and the logic reference each other; GetKeyboardLogic reaches the logic
            // through this Model.Logic link.
            keyboardModel.Logic = logic;
        }
        // The error runs in both the new and the reused paths. Unless the caller asks to keep the
        // text, the typed text and code are wiped, so the user starts the entry again with the
        // error shown.
        if (!string.IsNullOrEmpty(viewInfo.ErrorMessage))
        {
            keyboardModel.KeyboardError = viewInfo.ErrorMessage;
            if (!viewInfo.KeepKeyboardTextOnInitialErrorMessage)
            {
                keyboardModel.KeyboardText = string.Empty;
                keyboardModel.KeyboardCode = string.Empty;
            }
        }
        // Bound before the mode-specific texts are set. Modes that are not listed in the switch
        // get no titles, buttons or idle timer from this controller.
        view.DataContext = keyboardModel;
        switch (viewInfo.KeyboardMode)
        {
            case KeyboardMode.AccountSignIn:
                KeyboardViewController.InitForAccountSignIn(logic);
                break;
            case KeyboardMode.AccountEmailChanged:
                KeyboardViewController.InitForAccountEmailChanged(logic);
                break;
            case KeyboardMode.PromotionsCode:
                KeyboardViewController.InitForPromotionsCode(logic);
                break;
            case KeyboardMode.ReceiptPromoEmail:
                KeyboardViewController.InitForReceiptPromoEmail(logic);
                break;
            case KeyboardMode.CommingSoonEmail:
                KeyboardViewController.InitForCommingSoonEmail(logic);
                break;
            case KeyboardMode.PerksSignup:
                KeyboardViewController.InitForPerksSignup(logic);
                break;
            case KeyboardMode.BraritoPlusSignup:
                KeyboardViewController.InitForBraritoPlusSignup(logic);
                break;
            case KeyboardMode.LeadGenerationSignup:
                KeyboardViewController.InitForLeadGenerationSignup(logic);
                break;
        }
        // Text-to-speech is wired last, after the mode texts are in place.
        KeyboardViewController.ConfigureTTS(keyboardModel);
    }

    /// <summary>
    /// Saves the live keyboard state onto the KeyboardInfo so that returning to the view restores
    /// the typed text, the mode setup and the callbacks.
    /// </summary>
    public static void ClosingView(object parameter)
    {
        // The named keyboard timer is removed even when nothing is saved below.
        OrchestrationService.RemoveIdleTimer("keyboard_idle_timer");
        KeyboardModel kvcModel = KeyboardViewController.GetkeyboardModel();
        // Nothing is stored when there is no model or when the parameter is not a KeyboardInfo.
        if (kvcModel == null || !(parameter is KeyboardInfo keyboardInfo))
            return;
        keyboardInfo.keyboardLogic = kvcModel.Logic;
        keyboardInfo.keyboardModel = kvcModel;
    }

    /// <summary>
    /// Forwards to the caller's forgot-password callback, then runs the base ProcessWPFHit.
    /// </summary>
    private static void ProcessForgotPasswordAction()
    {
        KeyboardViewController.GetKeyboardLogic()?.KeyboardInfo?.ForgotPasswordAction();
        KeyboardViewController.ProcessWPFHit();
    }

    private static void ProcessCancelAction()
    {
        KeyboardLogic keyboardLogic = KeyboardViewController.GetKeyboardLogic();
	    if (keyboardLogic?.KeyboardInfo?.CancelAction != null)
		    keyboardLogic.KeyboardInfo.CancelAction();
	    KeyboardViewController.ProcessWPFHit();
    }

    private static void ProcessContinueAction(string keyboardText)
    {
        KeyboardLogic keyboardLogic = KeyboardViewController.GetKeyboardLogic();
		if (keyboardLogic?.KeyboardInfo?.ContinueAction != null)
			keyboardLogic.KeyboardInfo.ContinueAction(keyboardText);
		KeyboardViewController.ProcessWPFHit();
    }

    /// <summary>
    /// Unlike the other handlers, this one does not call ProcessWPFHit afterwards.
    /// </summary>
    private static void ProcessEmailCodeAction(string keyboardText, System.Security.SecureString keyboardCode)
    {
        KeyboardLogic keyboardLogic = KeyboardViewController.GetKeyboardLogic();
        keyboardLogic?.KeyboardInfo?.ContinueCodeAction(keyboardText, keyboardCode);
    }

    private static KeyboardModel GetkeyboardModel()
    {
        return KeyboardViewController.GetViewModel<KeyboardModel>();
    }

    /// <summary>
    /// Returns null when the view has no KeyboardModel; callers use null-conditional access for
    /// that reason.
    /// </summary>
    private static KeyboardLogic GetKeyboardLogic()
    {
	    return KeyboardViewController.GetkeyboardModel()?.Logic;
    }

    /// <summary>
    /// Sign-in shows both an email prompt and a password prompt. All button labels are upper-cased.
    /// </summary>
    private static void InitForAccountSignIn(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.TitleText = Resources.keyboard_sign_in_tag;
        model.MessageText = Resources.keyboard_sign_in_message;
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
        model.CodePromptText = Resources.keyboard_sign_in_password_prompt;
        model.ForgotPasswordButtonText = Resources.keyboard_forgot_password_button_text.ToUpper();
        model.EmailButtonText = Resources.keyboard_email_button_text.ToUpper();
        model.PasswordButtonText = Resources.keyboard_password_button_text.ToUpper();
        model.CancelButtonText = Resources.keyboard_cancel_button_text.ToUpper();
        model.ContinueButtonText = Resources.keyboard_continue_button_text.ToUpper();
        // Key states are refreshed only when the current view is the sign-in control.
        KeyboardSignInViewControl signInViewControl = KeyboardViewController.GetViewUserControl() as KeyboardSignInViewControl;
        if (signInViewControl != null)
            signInViewControl.UpdateKeyStates();
        KeyboardViewController.StartIdleTimer(true);
    }

    private static void InitForAccountEmailChanged(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.MessageText = Resources.keyboard_change_message;
        model.MarketingText = Resources.keyboard_change_marketing;
        model.CancelButtonText = Resources.keyboard_change_cancel_btn.ToUpper();
        model.ContinueButtonText = Resources.keyboard_change_continue_btn.ToUpper();
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
        KeyboardViewController.StartIdleTimer(true);
    }

    /// <summary>
    /// Receipt mode clears the marketing text and uses the keyboard idle timer, whose timeout may
    /// save a valid email to the cart.
    /// </summary>
    private static void InitForReceiptPromoEmail(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.TitleText = Resources.email_tag;
        model.MessageText = Resources.email_prompt_message;
        model.MarketingText = (string) null;
        model.CancelButtonText = Resources.keyboard_receipt_cancel_btn.ToUpper();
        model.ContinueButtonText = Resources.keyboard_receipt_continue_btn.ToUpper();
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
        KeyboardViewController.StartKeyboardIdleTimer(new Action(KeyboardViewController.TimeOutAction));
    }

    private static void InitForCommingSoonEmail(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.MessageTextSize = 18;
        model.MessageText = Resources.coming_soon_email_optin_email_prompt_message;
        model.MarketingText = Resources.keyboard_change_marketing;
        model.CancelButtonText = Resources.coming_soon_cancel_btn.ToUpper();
        model.ContinueButtonText = Resources.coming_soon_continue_btn.ToUpper();
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
        KeyboardViewController.StartIdleTimer(true);
    }

    /// <summary>
    /// Sets a text-to-speech macro that flags promo-code entry before the texts are filled in.
    /// </summary>
    private static void InitForPromotionsCode(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        OrchestrationService.SetMacro("TTSKeyboard:PromoEntry", "true");
        model.TitleText = Resources.promo_code_tag;
        model.MessageText = Resources.promo_code_prompt_message;
        model.MarketingText = "";
        model.CancelButtonText = Resources.promo_code_cancel_btn.ToUpper();
        model.ContinueButtonText = Resources.promo_code_continue_btn.ToUpper();
        model.EmailPromptText = Resources.promo_code_input_prompt;
        KeyboardViewController.StartIdleTimer(true);
    }

    /// <summary>
    /// Neither signup mode starts an idle timer, and their continue labels are not upper-cased.
    /// </summary>
    private static void InitForPerksSignup(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.TitleText = Resources.perks_sign_up_title;
        model.MessageText = Resources.email_privacy_message;
        model.CancelButtonText = Resources.back_button.ToUpper();
        model.ContinueButtonText = Resources.go_to_final_step_button;
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
    }

    private static void InitForBraritoPlusSignup(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.TitleText = Resources.brarito_plus_sign_up_title;
        model.MessageText = Resources.email_privacy_message;
        model.CancelButtonText = Resources.back_button.ToUpper();
        model.ContinueButtonText = Resources.go_to_final_step_button;
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
    }

    /// <summary>
    /// Uses the keyboard idle timer with TimeOutAction2, which only cancels and never saves the
    /// entry.
    /// </summary>
    private static void InitForLeadGenerationSignup(KeyboardLogic keyboardLogic)
    {
        KeyboardModel model = keyboardLogic.Model;
        model.TitleText = Resources.lead_generation_signup_title_text;
        model.EmailPromptText = Resources.keyboard_input_email_prompt;
        model.CancelButtonText = Resources.no_thanks_button.ToUpper();
        model.ContinueButtonText = Resources.finish_button.ToUpper();
        KeyboardViewController.StartKeyboardIdleTimer(new Action(KeyboardViewController.TimeOutAction2));
    }

    /// <summary>
    /// Starts the named keyboard timer. The default of 15000 is kept unless TTS is enabled, in
    /// which case TTSGetTimeout("medium", 15000) supplies the value and 15000 serves as its
    /// fallback.
    /// </summary>
    private static void StartKeyboardIdleTimer(Action timeOutAction)
    {
        int num = 15000;
        if (OrchestrationService.TTSEnabled)
            num = OrchestrationService.TTSGetTimeout("medium", num);
        OrchestrationService.StartIdleTimer(num, timeOutAction, "keyboard_idle_timer");
    }

    /// <summary>
    /// Receipt-mode timeout. The timer is removed first; then an entry that passes IsValidEntry is
    /// saved as the cart's email, and the view is cancelled.
    /// </summary>
    private static void TimeOutAction()
    {
        OrchestrationService.RemoveIdleTimer("keyboard_idle_timer");
        KeyboardLogic keyboardLogic = KeyboardViewController.GetKeyboardLogic();
        KeyboardModel model = keyboardLogic?.Model;
        if (keyboardLogic != null && model != null)
        {
            // The entry is saved only when a validator exists and accepts the text; missing
            // services or carts are only logged.
            if (keyboardLogic.IsValidEntry != null && keyboardLogic.IsValidEntry(model.KeyboardText))
            {
                IShoppingSessionService service = Brarito.Core.ServiceLocator.Instance.GetService<IShoppingSessionService>();
                if (service != null)
                {
                    IShoppingSession shoppingSession = service.GetCurrentSession();
                    if (shoppingSession != null && shoppingSession.ShoppingCart != null)
                        shoppingSession.ShoppingCart.SetEmail(model.KeyboardText);
                    else
                        LogHelper.Instance.Log("Problem: currentSession or currentSession.ShoppingCart == null");
                }
                else
                    LogHelper.Instance.Log("Problem: shoppingSessionService == null");
            }
            // The logic's CancelAction is set in ConfigureView to ProcessCancelAction, which
            // forwards to KeyboardInfo.CancelAction. Without a cancel callback, the view unwinds
            // to the start-over view instead.
            if (keyboardLogic?.CancelAction != null)
                keyboardLogic.CancelAction();
            else
                KeyboardViewController.GetViewService()?.UnwindToSafe(KeyboardViewController.GetViewService().GetStartOverViewName(), true, (object) "TimeOutAction from idle_timer (KeyboardInfo.CancelAction = null)");
        }
    }

    /// <summary>
    /// Lead-generation timeout: removes the timer and cancels if possible, otherwise does nothing.
    /// </summary>
    private static void TimeOutAction2()
    {
        OrchestrationService.RemoveIdleTimer("keyboard_idle_timer");
        KeyboardLogic keyboardLogic = KeyboardViewController.GetKeyboardLogic();
        if (keyboardLogic?.CancelAction == null)
            return;
        keyboardLogic.CancelAction();
    }

    /// <summary>
    /// Installs a speech-control factory only when the TTS service exists and is enabled and a view
    /// is present. The factory receives GetKeyboardLogic as a delegate, so it resolves the current
    /// logic each time it runs.
    /// </summary>
    private static void ConfigureTTS(KeyboardModel keyboardModel)
    {
        ITextToSpeechService service = Brarito.Core.ServiceLocator.Instance.GetService<ITextToSpeechService>();
        FrameworkElement viewUserControl = KeyboardViewController.GetViewUserControl();
        if (service == null || !service.TTSEnabled || viewUserControl == null)
            return;
        keyboardModel.ProcessGetSpeechControl = (Func<ISpeechControl>) (() => KeyboardTTSController.GetSpeechControl(new Func<KeyboardLogic>(KeyboardViewController.GetKeyboardLogic)));
    }
}
