namespace Brarito.Rental.Services
{
  using System;
  using System.Security;
  using Newtonsoft.Json;
  using Brarito.Core;
  using Brarito.KioskEngine.ComponentModel;
  using Brarito.KioskEngine.ComponentModel.KioskServices;
  using Brarito.Rental.Model;
  using Brarito.Rental.Model.Analytics;
  using Brarito.Rental.Model.KioskHealth;
  using Brarito.Rental.Model.Personalization;
  using Brarito.Rental.Model.Promotion;
  using Brarito.Rental.Model.ShoppingCart;
  using Brarito.Rental.Services.Controllers;
  using Brarito.Rental.UI.Controls;
  using Brarito.Rental.UI.Properties;
  using Brarito.Rental.UI.Views;
  using Error = Brarito.KioskEngine.ComponentModel.Error;

  /// <summary>
  /// Single instance whose fields describe the flow most recently started by StartSignupFlow.
  /// </summary>
  public class PerksSignupService : IPerksSignupService
  {
    /// <summary>
    /// Completion callback that receives _signupFlowResult when the flow ends normally, including
    /// after a cancel or an error popup's exit.
    /// </summary>
    private Action<ISignupFlowResult> _callbackAction;
    /// <summary>
    /// Receives the same result object when a step times out.
    /// </summary>
    private Action<ISignupFlowResult> _timeoutCallbackAction;
    private static PerksSignupService _instance;

    private string _emailAddress;
    private string _accountNumber;
    private string _customerProfileNumber;
    private string _mobilePhoneNumber;
    /// <summary>
    /// Set only by the phone-and-PIN view's sign-in button, then passed on to the account update.
    /// </summary>
    private SecureString _pin;
    private bool _optinForTextClub;
    /// <summary>
    /// When true the phone view hides its text club option, and the value is also passed on when
    /// the new account's logged-in state is set.
    /// </summary>
    private bool _textClubEnabled;
    private bool _promptForPerks;
    /// <summary>
    /// Gates the early ID dialog; when it comes from an email confirmation it is ANDed with
    /// _enableEarlyIdSignup.
    /// </summary>
    private bool _promptForEarlyId;
    private bool? _emailVerified;

    private SignUpFlowContext _signUpFlowContext;
    /// <summary>
    /// False only for the Nav context, so Nav never gets the early ID prompt from an email
    /// confirmation.
    /// </summary>
    private bool _enableEarlyIdSignup;

    /// <summary>
    /// Decides whether the email opt-in view can appear and is sent with every opt-in message.
    /// </summary>
    private ConfirmationStatus _confirmationStatus;

    /// <summary>
    /// Timeout handler of the view currently shown; it is replaced by each view-showing method and
    /// run by the timeout dialog's No button.
    /// </summary>
    private Action _timeoutAction;
    /// <summary>
    /// When true the perks prompt is shown even if the session says it was already presented; it is
    /// set for Nav and after a perks cancel in Navigation or Nav, and cleared whenever the prompt
    /// is shown.
    /// </summary>
    private bool _forcePerksPromptEntry;

    private ISignupFlowResult _signupFlowResult;

    /// <summary>
    /// Name under which the idle timer is created and removed, and which is handed to the views
    /// that take an IdleTimerName.
    /// </summary>
    private const string IdleTimerName = "perks_signup_idle_timer";

    private PerksSignupService() { }

    /// <summary>
    /// Creates the instance on first access and returns the same one afterwards.
    /// </summary>
    public static IPerksSignupService Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new PerksSignupService();
        }

        return _instance;
      }
    }

    /// <summary>
    /// Entry point. Payment and AccountLink go straight to the dialogs with the data read from the
    /// personalization session. PurchaseFlow needs an email from UserInfo: with none the flow exits
    /// at once, otherwise a cached successful confirmation is reused or the email is sent for
    /// confirmation without showing the keyboard. Every other context reuses a cached confirmation
    /// or asks for the email on the keyboard view.
    /// </summary>
    public void StartSignupFlow(Action<ISignupFlowResult> callbackAction, SignUpFlowContext signUpFlowContext, Action<ISignupFlowResult> timeoutCallbackAction)
    {
      InitializeVariables(callbackAction, signUpFlowContext, timeoutCallbackAction);
      LogHelper.Instance.Log($"Starting Sign up flow with context: {_signUpFlowContext}");

      // The timer has to exist before any view below starts it.
      ConfigureIdleTimer();

      if ((signUpFlowContext == SignUpFlowContext.Payment) || (signUpFlowContext == SignUpFlowContext.AccountLink))
      {
        SignUpFlow_StartSignUpDialogs();
      }
      else if (signUpFlowContext == SignUpFlowContext.PurchaseFlow)
      {
        if (!string.IsNullOrEmpty(_emailAddress))
        {
          if (HasSuccessfulEmailConfirmResult)
          {
            // Reusing the cached confirmation avoids another call to the marketing service;
            // because HasSuccessfulEmailConfirmResult held, ProcessConfirmEmailResult goes
            // straight on to the dialogs.
            _customerProfileNumber = Session.Session.Instance.EmailConfirmResult.CustomerProfileNumber;
            ProcessConfirmEmailResult(Session.Session.Instance.EmailConfirmResult);
          }
          else
          {
            ValidateEmail(_emailAddress);
          }
        }
        else
        {
          ExitSignupFlow();
        }
      }
      else
      {
        if(signUpFlowContext == SignUpFlowContext.Nav)
        {
          // Nav re-offers perks even when the offer was already presented earlier in the browse
          // session.
          _forcePerksPromptEntry = true;
        }

        if (HasSuccessfulEmailConfirmResult)
        {
          _customerProfileNumber = Session.Session.Instance.EmailConfirmResult.CustomerProfileNumber;
          ProcessConfirmEmailResult(Session.Session.Instance.EmailConfirmResult);
        }
        else
        {
          ShowEnterEmailView();
        }
      }
    }

    /// <summary>
    /// Resets the per-flow state and the result object, then loads email, account and profile data
    /// by context. Payment and AccountLink read the personalization session, any other context
    /// reads UserInfo, and with no UserInfo all three identifiers become null. _textClubEnabled is
    /// loaded only in the two personalization branches.
    /// </summary>
    private void InitializeVariables(Action<ISignupFlowResult> callbackAction, SignUpFlowContext signUpFlowContext, Action<ISignupFlowResult> timeoutCallbackAction)
    {
      _forcePerksPromptEntry = false;
      // A fresh result per flow, so step outcomes from an earlier flow do not leak into this one.
      _signupFlowResult = new SignupFlowResult();
      _callbackAction = callbackAction;
      _timeoutCallbackAction = timeoutCallbackAction;
      _signUpFlowContext = signUpFlowContext;
      _enableEarlyIdSignup = (_signUpFlowContext != SignUpFlowContext.Nav);
      _promptForPerks = false;
      _promptForEarlyId = false;
      _emailVerified = false;
      _mobilePhoneNumber = null;
      _pin = null;
      _optinForTextClub = false;
      _emailAddress = string.Empty;
      _accountNumber = string.Empty;
      // Starts from the opt-in status already stored on the current shopping cart, and falls back
      // to Unknown when there is no cart service or no cart.
      _confirmationStatus =  ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart?.MarketingOptInConfirmationStatus ?? OptInConfirmationStatus.Unknown;

      if (signUpFlowContext == SignUpFlowContext.AccountLink)
      {
        if (Session.Session.Instance?.PersonalizationSession != null)
        {
          _emailAddress = Session.Session.Instance.PersonalizationSession.LoginEmailAddress;
          _accountNumber = null;
          _customerProfileNumber = Session.Session.Instance?.PersonalizationSession.CustomerProfileNumber;
          // AccountLink always asks for early ID when a personalization session exists, whereas
          // Payment follows the session's own flags.
          _promptForEarlyId = true;
          _mobilePhoneNumber = Session.Session.Instance.PersonalizationSession.MobilePhoneNumber;
          _textClubEnabled = Session.Session.Instance.PersonalizationSession.TextClubEnabled;
        }
      }
      else if (signUpFlowContext == SignUpFlowContext.Payment)
      {
        if (Session.Session.Instance?.PersonalizationSession != null)
        {
          _emailAddress = Session.Session.Instance.PersonalizationSession.LoginEmailAddress;
          _accountNumber = null;
          _customerProfileNumber = Session.Session.Instance?.PersonalizationSession.CustomerProfileNumber;
          _promptForPerks = Session.Session.Instance.PersonalizationSession.PromptForPerks;
          _promptForEarlyId = Session.Session.Instance.PersonalizationSession.PromptForEarlyId;
          _mobilePhoneNumber = Session.Session.Instance.PersonalizationSession.MobilePhoneNumber;
          _textClubEnabled = Session.Session.Instance.PersonalizationSession.TextClubEnabled;
        }
      }
      else if (Session.Session.Instance.UserInfo != null)
      {
        _emailAddress = Session.Session.Instance.UserInfo.Email;
        _accountNumber = Session.Session.Instance.UserInfo.AccountNumber;
        _customerProfileNumber = Session.Session.Instance.UserInfo.CustomerProfileNumber;
      }
      else
      {
        _emailAddress = null;
        _accountNumber = null;
        _customerProfileNumber = null;
      }
    }

    /// <summary>
    /// Shows the email keyboard prefilled with the current email, limited to 64 characters and
    /// checked by ValidationServices.IsValidEmailAddress. Continue sends the entry for
    /// confirmation; cancel goes back and ends the flow through the normal callback; a timeout goes
    /// back and ends it through the timeout callback.
    /// </summary>
    private void ShowEnterEmailView()
    {
      KeyboardInfo keyboardInfo = new KeyboardInfo
      {
        MaxLength = 64,
        KeyboardText = _emailAddress,
        IsValidEntry = new Predicate<string>(ValidationServices.IsValidEmailAddress),
        ErrorMessage = string.Empty,
        KeepKeyboardTextOnInitialErrorMessage = true,
        CancelAction = () =>
        {
          // Both buttons stop the timer, so it cannot fire while confirmation runs or after the
          // flow has ended.
          IdleTimer.Stop();
          OrchestrationService.ViewGoBackSafe("Signup Email Entry Cancel");
          ExitSignupFlow();
        },
        ContinueAction = (email) =>
        {
          IdleTimer.Stop();
          ValidateEmail(email); 
        },
        KeyboardMode = KeyboardMode.Email
      };

      IdleTimer.Start();
      _timeoutAction = () =>
      {
        OrchestrationService.ViewGoBackSafe("Signup Email Entry Timeout");
        TimeoutSignupFlow();
      };

      // The KeyboardInfo object stays attached to this view frame, which lets
      // ProcessConfirmEmailResult write an error into it later.
      OrchestrationService.ViewShow("keyboard_perks_signup_view", keyboardInfo);
    }

    /// <summary>
    /// Asks the marketing service to confirm the email for this kiosk and routes the reply to
    /// ProcessConfirmEmailResult. KioskId falls back to 0 when no store manager is registered.
    /// </summary>
    private void ValidateEmail(string email)
    {
      IMarketingServices marketingService = ServiceLocator.Instance.GetService<IMarketingServices>();

      var currentKioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0;

      SendEmailConfirmCallback callback = delegate (IEmailConfirmResult emailConfirmResult)
      {
        ProcessConfirmEmailResult(emailConfirmResult);
      };

      // Stored before the call, so the keyboard error path and later steps use the latest entry.
      _emailAddress = email;
      marketingService.SendEmailConfirm(currentKioskId, email, _accountNumber, callback);
    }

    /// <summary>
    /// Handles the confirmation reply. The result is cached in the session, except in the
    /// Navigation context, so a later flow can skip confirmation. A successful reply whose email is
    /// verified or which carries a profile number starts the dialogs. Otherwise the failure is
    /// logged and non-user-invoked flows exit; for Navigation and Nav, the keyboard view, if it is
    /// on top, is shown again with an error and the previous email. If another view is on top,
    /// nothing further happens here.
    /// </summary>
    private void ProcessConfirmEmailResult(IEmailConfirmResult result)
    {
      if ((Session.Session.Instance != null) && (_signUpFlowContext != SignUpFlowContext.Navigation))
      {
        Session.Session.Instance.EmailConfirmResult = result;
      }

      // Fields are copied from every successful reply, even one that then fails the
      // verified-or-profile check below.
      if (result.Success)
      {
        ProcessEmailConfirmResult(result);
      }

      // For example, Success with EmailVerified null but a non-blank profile number still starts
      // the dialogs, while Success with EmailVerified false and a blank profile number is logged
      // as a failed verify.
      if (result.Success && ((result.EmailVerified == true) || !string.IsNullOrWhiteSpace(_customerProfileNumber)))
      {
        SignUpFlow_StartSignUpDialogs();
      }
      else
      {
        if (!result.Success)
        {
          var errorMessages = string.Empty;
          errorMessages = GetErrorsAsString(result.Errors, errorMessages);

          LogHelper.Instance.Log($"ProcessConfirmEmailResult ConfirmEmail unsuccessful. {errorMessages}");
        }
        else
        {
          LogHelper.Instance.Log("ProcessConfirmEmailResult Email verify failed.");
        }
        // Only Navigation and Nav count as user-invoked, so every other context ends through the
        // normal callback here.
        if (!UserInvokedSignUp)
        {
          ExitSignupFlow();
          return;
        }

        // return to the keyboard without exiting - they probably entered the email wrong.
        IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
        IViewFrameInstance viewFrameInstance = viewService?.PeekViewFrame();

        if ((viewService != null) && (viewFrameInstance != null))
        {
          if (viewFrameInstance?.ViewFrame?.ViewName == "keyboard_perks_signup_view")
          {
            LogHelper.Instance.Log("returning to keyboard view to display error");

            if (viewFrameInstance.Parameter is KeyboardInfo keyboardInfo)
            {
              // The culture is set before the localized error resource is read.
              OrchestrationService.SetCurrentUICulture();
              keyboardInfo.ErrorMessage = Resources.receipt_email_error;
              keyboardInfo.KeyboardText = _emailAddress;
              keyboardInfo.KeyboardCode = string.Empty;
            }

            // The timeout action set by the last shown view stays in place, so restarting the
            // timer brings back that view's timeout handling.
            IdleTimer.Start();
            viewService.Show();
          }
        }
      }
    }

    /// <summary>
    /// Copies the reply's account data into the flow fields and writes its confirmation status onto
    /// the current shopping cart when there is one, which is where InitializeVariables reads it for
    /// later flows.
    /// </summary>
    private void ProcessEmailConfirmResult(IEmailConfirmResult emailConfirmResult)
    {
      _customerProfileNumber = emailConfirmResult.CustomerProfileNumber;
      _mobilePhoneNumber = emailConfirmResult.MobilePhoneNumber;
      _promptForPerks = emailConfirmResult.PromptForPerks;
      // For Nav, _enableEarlyIdSignup is false, so a reply with PromptForEarlyId true still leaves
      // the early ID dialog off.
      _promptForEarlyId = emailConfirmResult.PromptForEarlyId && _enableEarlyIdSignup;
      _textClubEnabled = emailConfirmResult.TextClubEnabled;
      _emailVerified = emailConfirmResult.EmailVerified;
      _confirmationStatus = emailConfirmResult.ConfirmationStatus;

      // Set the confirmation status onto the shopping cart
      var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

      if (cart != null)
      {
        cart.MarketingOptInConfirmationStatus = emailConfirmResult.ConfirmationStatus;
      }
    }

    /// <summary>
    /// Gate used between steps: only Timeout ends the flow, through the timeout callback. Accepted,
    /// Canceled and any other value, including that of a step that was skipped, run the next step.
    /// </summary>
    private void ContinueFlowIfNotTimedout(SignupResult signupResult, Action continueAction)
    {
      if (signupResult == SignupResult.Timeout)
      {
        TimeoutSignupFlow();
      }
      else
      {
        continueAction.Invoke();
      }
    }

    /// <summary>
    /// First step of the dialog chain. The perks prompt appears only when three things hold: the
    /// offer has not yet been presented in this browse session or a re-offer is forced; the user
    /// opened the flow or LoyaltySignUpAfterSwipeEnabled is on; and the customer has no profile
    /// number or the account asks for perks. For example, a Payment flow with that setting off
    /// skips the prompt and goes straight to the result handler with PerksSignupResult untouched.
    /// </summary>
    private void SignUpFlow_StartSignUpDialogs()
    {
      LogHelper.Instance.Log($"Starting sign up flow dialogs.  promptForPerks: {_promptForPerks}, promptForEarlyId: {_promptForEarlyId}, confirmationStatus: {_confirmationStatus},  LoyaltySignUpAfterSwipeEnabled: {Configuration.Configuration.Instance?.LoyaltySignUpAfterSwipeEnabled}, MarketingOptInEnabled: {Configuration.Configuration.Instance?.MarketingOptInEnabled}");
      
      if(!WasPerksSignupOfferPresented || _forcePerksPromptEntry)
      {
        if (UserInvokedSignUp || (Configuration.Configuration.Instance.LoyaltySignUpAfterSwipeEnabled))
        {
          if (string.IsNullOrWhiteSpace(_customerProfileNumber) || _promptForPerks)
          {
            ShowPerksSignUpDialog(SignUpFlow_HandlePerksSignupResult);
            return;
          }
        }
      }

      SignUpFlow_HandlePerksSignupResult();
    }

    /// <summary>
    /// A perks cancel in Navigation or Nav does not end the flow. It sets the force flag, so the
    /// prompt is offered again if the dialogs restart, and goes back from the perks view. Any other
    /// outcome passes through the timeout gate to the early ID step.
    /// </summary>
    private void SignUpFlow_HandlePerksSignupResult()
    {
      if ((_signupFlowResult.PerksSignupResult == SignupResult.Canceled) && (_signUpFlowContext == SignUpFlowContext.Navigation || _signUpFlowContext == SignUpFlowContext.Nav))
      {
          _forcePerksPromptEntry = true;
          OrchestrationService.ViewGoBackSafe("PerksConfirmView Back");
      }
      else
      {
        ContinueFlowIfNotTimedout(_signupFlowResult.PerksSignupResult, SignUpFlow_ShowEarlyIdSignUpIfNeeded);
      }
    }

    /// <summary>
    /// Offers phone-and-PIN early ID at most once per browse session. It is offered only after a
    /// perks acceptance or in AccountLink, and only when _promptForEarlyId is set. Whether or not
    /// it is shown, the next step is the account update.
    /// </summary>
    private void SignUpFlow_ShowEarlyIdSignUpIfNeeded()
    {
      if (!WasEarlyIdSignupPresented)
      {
        if ((_signupFlowResult.PerksSignupResult == SignupResult.Accepted) || (_signUpFlowContext == SignUpFlowContext.AccountLink))
        {
          if (_promptForEarlyId)
          {
            ShowSignUpForEarlyIdDialog(SignUpFlow_UpdateAccountIfNeeded);
            return;
          }
        }
      }

      SignUpFlow_UpdateAccountIfNeeded();
    }

    /// <summary>
    /// The account is updated only when perks or phone-and-PIN was accepted. If the phone view
    /// timed out after perks was accepted, the update is queued with the current data, whose phone
    /// number the timeout already cleared, and the flow ends by timeout. Otherwise the update runs
    /// immediately and its reply decides whether to continue. With neither step accepted, only the
    /// phone step's timeout is checked before moving on.
    /// </summary>
    private void SignUpFlow_UpdateAccountIfNeeded()
    {
      if ((_signupFlowResult.PerksSignupResult == SignupResult.Accepted) || (_signupFlowResult.PhoneAndPinSignupResult == SignupResult.Accepted))
      {
        // Reachable only with perks accepted, since an accepted phone step cannot also be Timeout.
        if(_signupFlowResult.PhoneAndPinSignupResult == SignupResult.Timeout)
        {
          // Update account without phone number and pin
          QueueUpdateAccount(_mobilePhoneNumber, _pin, _optinForTextClub);
          
          // The flow ends here without waiting for the queued update.
          TimeoutSignupFlow();
        }  
        else
        {
          Action<IUpdateAccountResult> callback = updateAccountResult =>
          {
            SignUpFlow_HandlelAccountUpdateResult(updateAccountResult, SignUpFlow_ShowEarlyIdVerifyIfNeeded);
          };

          // The callback moves on to the text club step only on success; failures are handled
          // inside SignUpFlow_HandlelAccountUpdateResult.
          SignupFunctions.CallUpdateAccountImmediate(_mobilePhoneNumber,_pin, _emailAddress, _customerProfileNumber, _optinForTextClub, _signupFlowResult.AcceptedPerksSignup, callback);
        }
      }
      else
      {
        ContinueFlowIfNotTimedout(_signupFlowResult.PhoneAndPinSignupResult, SignUpFlow_ShowEarlyIdVerifyIfNeeded);
      }
    }

    /// <summary>
    /// On success, a perks acceptance also puts the kiosk into the new account's logged-in state
    /// before continuing. On failure the chain stops here. With an accepted phone step the error is
    /// shown on the phone view, whose sign-in button then calls SignUpFlow_UpdateAccountIfNeeded
    /// again to retry; otherwise an error popup ends the flow through its timeout or exit action.
    /// </summary>
    private void SignUpFlow_HandlelAccountUpdateResult(IUpdateAccountResult updateAccountResult, Action continueAction)
    {
      if (updateAccountResult.Success)
      {
        if (_signupFlowResult.AcceptedPerksSignup)
        {
          SignupFunctions.SetNewAccountLoggedInState(updateAccountResult, _emailAddress, _mobilePhoneNumber, _textClubEnabled);
        }

        continueAction.Invoke();
      }
      else
      {
        if (_signupFlowResult.AcceptedPhoneAndPinSignup)
        {
          ShowUpdateAccountErrorOnPhoneAndPinView(updateAccountResult);
        }
        else
        {
          ShowUpdateAccountErrorMessage();
        }
      }
    }

    /// <summary>
    /// The text club confirmation view appears only after an accepted phone-and-PIN step.
    /// </summary>
    private void SignUpFlow_ShowEarlyIdVerifyIfNeeded()
    {
      if (_signupFlowResult.AcceptedPhoneAndPinSignup)
      {
        ShowJoinedTextClubView(SignUpFlow_HandleEarlyIdThanksResult);
      }
      else
      {
        SignUpFlow_HandleEarlyIdThanksResult();
      }
    }

    private void SignUpFlow_HandleEarlyIdThanksResult()
    {
      ContinueFlowIfNotTimedout(_signupFlowResult.EarlyIdThanksResult, SignUpFlow_ShowPerksSignUpThanksIfNeeded);
    }

    /// <summary>
    /// The perks thanks view appears only when perks was accepted.
    /// </summary>
    private void SignUpFlow_ShowPerksSignUpThanksIfNeeded()
    {
      if (_signupFlowResult.AcceptedPerksSignup)
      {
        ShowThanksForSigningUpForPerks(SignUpFlow_HandlePerksThanksResult);
      }
      else
      {
        SignUpFlow_HandlePerksThanksResult();
      }
    }

    private void SignUpFlow_HandlePerksThanksResult()
    {
      ContinueFlowIfNotTimedout(_signupFlowResult.PerksThanksResult, SignUpFlow_ShowMarketingEmailOptInIfNeeded);
    }

    /// <summary>
    /// The email opt-in is offered only when all of these hold: it was not shown in this browse
    /// session, perks was not accepted, MarketingOptInEnabled is on, and the confirmation status is
    /// New, Existing or Suppressed. The context must also be Nav, Navigation, or PurchaseFlow with
    /// the perks prompt Ignored, so Payment and AccountLink never reach it.
    /// </summary>
    private void SignUpFlow_ShowMarketingEmailOptInIfNeeded()
    {
      if ((Session.Session.Instance?.BrowseState?.SignupFlowState?.MarketingOptInShown != true)
        && !_signupFlowResult.AcceptedPerksSignup 
        && (Configuration.Configuration.Instance?.MarketingOptInEnabled ?? false)
        && (_confirmationStatus == ConfirmationStatus.New || _confirmationStatus == ConfirmationStatus.Existing || _confirmationStatus == ConfirmationStatus.Suppressed)
        && ((   ((_signUpFlowContext == SignUpFlowContext.PurchaseFlow) && (_signupFlowResult.PerksSignupResult == SignupResult.Ignored))
            || (_signUpFlowContext == SignUpFlowContext.Nav || _signUpFlowContext == SignUpFlowContext.Navigation))))
      {
        ShowEmailMarketingOptin(SignUpFlow_HandleMarketingEmailSignUpResult);
      }
      else
      {
        SignUpFlow_HandleMarketingEmailSignUpResult();
      }
    }

    private void SignUpFlow_HandleMarketingEmailSignUpResult()
    {
      ContinueFlowIfNotTimedout(_signupFlowResult.MarketingEmailSignupResult, SignUpFlow_ShowAlreadyMemberIfNeeded);
    }

    /// <summary>
    /// Shown only in user-invoked flows whose marketing result is Ignored, and not when the account
    /// asks for perks but has no profile number.
    /// </summary>
    private void SignUpFlow_ShowAlreadyMemberIfNeeded()
    {
      if (UserInvokedSignUp && (_signupFlowResult.MarketingEmailSignupResult == SignupResult.Ignored) && (!(_promptForPerks && string.IsNullOrEmpty(_customerProfileNumber))))
      {
        ShowAlreadyMemberDialog(SignUpFlow_HandleAlreadyPerksMemberResult);
      }
      else
      {
        SignUpFlow_HandleAlreadyPerksMemberResult();
      }
    }

    private void SignUpFlow_HandleAlreadyPerksMemberResult()
    {
      ContinueFlowIfNotTimedout(_signupFlowResult.AlreadyPerksMemberResult, SignUpFlow_ShowMarketingEmailThanksIfNeeded);
    }

    /// <summary>
    /// The opt-in thanks view appears only after the opt-in was accepted.
    /// </summary>
    private void SignUpFlow_ShowMarketingEmailThanksIfNeeded()
    {
      if (_signupFlowResult.AcceptedMarketingEmailSignup)
      {
        ShowEmailMarketingThanks(SignUpFlow_HandleMarketingEmailThanksResult);
      }
      else
      {
        SignUpFlow_HandleMarketingEmailThanksResult();
      }
    }

    private void SignUpFlow_HandleMarketingEmailThanksResult()
    {
      ContinueFlowIfNotTimedout(_signupFlowResult.MarketingEmailThanksResult, SignUpFlow_EndOfSignUpDialogs);
    }

    /// <summary>
    /// Last step of the chain; the flow ends through the normal callback.
    /// </summary>
    private void SignUpFlow_EndOfSignUpDialogs()
    {
      ExitSignupFlow();
    }

    /// <summary>
    /// Shows the perks confirmation view. Clearing the force flag first means a later restart
    /// forces the prompt again only after another cancel. Accept and cancel both record the
    /// outcome, stop the timer, call ProcessWPFHit and continue; only accept sends a marketing
    /// opt-in message. A timeout records Timeout, goes back from the view and continues, so the
    /// next handler ends the flow.
    /// </summary>
    private void ShowPerksSignUpDialog(Action continueAction)
    {
      _forcePerksPromptEntry = false;

      PerksConfirmViewParameters perksConfirmViewParameters = new PerksConfirmViewParameters
      {
        EmailAddress = _emailAddress,
        SignUpFlowContext = _signUpFlowContext,
        AcceptAction = () =>
        {
          _signupFlowResult.PerksSignupResult = SignupResult.Accepted;
          IdleTimer.Stop();
          ProcessWPFHit();
          // Accepting perks is also reported as an accepted marketing opt-in for this email.
          SignupFunctions.SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId.Accepted_Marketing_Opt_In, _confirmationStatus, _emailAddress);

          continueAction?.Invoke();
        },
        CancelAction = () =>
        {
          IdleTimer.Stop();
          ProcessWPFHit();
          _signupFlowResult.PerksSignupResult = SignupResult.Canceled;
          
          continueAction?.Invoke();
        },
        IdleTimerName = IdleTimerName
      };

      _timeoutAction = () =>
       {
         IdleTimer?.Stop();
         _signupFlowResult.PerksSignupResult = SignupResult.Timeout;
         OrchestrationService.ViewGoBackSafe("Perks Signup Confirmation Screen Timeout");
         continueAction?.Invoke();
       };

      IdleTimer.Start();
      OrchestrationService.ViewShow("perks_confirm_view", perksConfirmViewParameters);
    }

    /// <summary>
    /// PurchaseFlow gets the variant with perks icons; every other context gets the standard thanks
    /// view.
    /// </summary>
    private void ShowThanksForSigningUpForPerks(Action continueAction)
    {
      if(_signUpFlowContext == SignUpFlowContext.PurchaseFlow)
      {
        ShowPerksThanksWithIcons(continueAction);
      }
      else
      {
        ShowStandardPerksThanks(continueAction);
      }
    }

    /// <summary>
    /// The texts depend on context. Nav uses the promo-offer strings, Navigation and Payment use
    /// the standard ones, and any other context logs an error and leaves message and comment unset.
    /// Continue goes back from the view before continuing; a timeout continues without going back.
    /// </summary>
    private void ShowStandardPerksThanks(Action continueAction)
    {
      OrchestrationService.SetCurrentUICulture();

      PerksThanksInfo perksThanksInfo = new PerksThanksInfo
      {
        TitleText = Resources.perks_thanks_title_text,
        TopImage = PerksThanksInfo.ImageType.Free,
        ShowPerksIcons = false,
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          _signupFlowResult.PerksThanksResult = SignupResult.Accepted;
          OrchestrationService.ViewGoBackSafe("Signup Thanks Continue");
          continueAction?.Invoke();
        }
      };

      OrchestrationService.SetCurrentUICulture();
      
      if(_signUpFlowContext == SignUpFlowContext.Nav)
      {
        var thanksStrings = GetThanksDialogStringsForPerksOffer();

        perksThanksInfo.MessageText = thanksStrings?.Message;
        perksThanksInfo.CommentText = thanksStrings?.Comment;
      }
      else if((_signUpFlowContext == SignUpFlowContext.Navigation) || (_signUpFlowContext == SignUpFlowContext.Payment))
      {
        perksThanksInfo.MessageText = Resources.perks_thanks_standard_message;
        perksThanksInfo.CommentText = Resources.perks_thanks_comment_text;
      }
      else
      {
        LogHelper.Instance.Log($"Error in ShowStandardThanksView.  Unexpected SignUpFlowContext value {_signUpFlowContext}");
      }


      _timeoutAction = () =>
      {
        IdleTimer.Stop();
        _signupFlowResult.PerksThanksResult = SignupResult.Timeout;
        continueAction?.Invoke();
      };

      IdleTimer.Start();
      OrchestrationService.ViewShow("perks_thanks_view", perksThanksInfo);
    }

    /// <summary>
    /// Picks the message from the selected promo offer's discount type and uses the promo comment
    /// by default. An amount-off offer formats its Amount into the message, and an unrecognised
    /// type falls back to the standard message and comment. With no selected offer, Message stays
    /// null while Comment keeps the promo text.
    /// </summary>
    private ThanksDialogStrings GetThanksDialogStringsForPerksOffer()
    {
      var thanksDialogStrings = new ThanksDialogStrings();
      thanksDialogStrings.Comment = Resources.perks_thanks_promo_comment_text;

      var selectedOffer = Session.Session.Instance?.PromoOfferState?.SelectedOffer;

      if (selectedOffer != null)
      {
        switch (selectedOffer.DiscountType)
        {
          case OfferDiscountType.AmountOffRent:
            thanksDialogStrings.Message = $"{string.Format(Resources.perks_thanks_amount_off_message, selectedOffer.Amount)}";
            break;
          case OfferDiscountType.ExtraEarnedRentalPoints:
            thanksDialogStrings.Message = Resources.perks_thanks_extra_rental_points_message;
            break;
          case OfferDiscountType.FreeItem:
            thanksDialogStrings.Message = Resources.perks_thanks_free_item_message;
            break;
          default:
            thanksDialogStrings.Message = Resources.perks_thanks_standard_message;
            thanksDialogStrings.Comment = Resources.perks_thanks_comment_text;
            break;
        }
      }

      return thanksDialogStrings;
    }
    
    /// <summary>
    /// PurchaseFlow gets the second message variant. Neither continue nor timeout goes back from
    /// this view.
    /// </summary>
    private void ShowEmailMarketingThanks(Action continueAction)
    {
      OrchestrationService.SetCurrentUICulture();

      PerksThanksInfo perksThanksInfo = new PerksThanksInfo
      {
        TitleText = Resources.perks_thanks_email_title_text,
        CommentText = string.Empty,
        MessageText = _signUpFlowContext == SignUpFlowContext.PurchaseFlow ? Resources.perks_thanks_email_message_text2 : Resources.perks_thanks_email_message_text,
        TopImage = PerksThanksInfo.ImageType.Tick,
        ShowPerksIcons = false,
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          _signupFlowResult.MarketingEmailThanksResult = SignupResult.Accepted;
          continueAction.Invoke();
        }
      };

      _timeoutAction = () =>
      {
        IdleTimer.Stop();
        _signupFlowResult.MarketingEmailThanksResult = SignupResult.Timeout;
        continueAction.Invoke();
      };

      IdleTimer.Start();
      OrchestrationService.ViewShow("perks_thanks_view", perksThanksInfo);
    }

    /// <summary>
    /// Variant used for PurchaseFlow. Continue goes back from the view before continuing; a timeout
    /// only records the result and continues.
    /// </summary>
    private void ShowPerksThanksWithIcons(Action continueAction)
    {
      OrchestrationService.SetCurrentUICulture();

      PerksThanksInfo perksThanksInfo = new PerksThanksInfo
      {
        TitleText = Resources.perks_thanks_title_youre_in_text,
        MessageText = Resources.perks_thanks_free_stuff_message,
        CommentText = Resources.perks_thanks_comment_all_details_text,
        TopImage = PerksThanksInfo.ImageType.Free,
        ShowPerksIcons = true,
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          _signupFlowResult.PerksThanksResult = SignupResult.Accepted;
          OrchestrationService.ViewGoBackSafe("Signup Thanks with icons Continue");
          continueAction?.Invoke();
        }
      };

      _timeoutAction = () =>
       {
         IdleTimer.Stop();
         _signupFlowResult.PerksThanksResult = SignupResult.Timeout;
         continueAction?.Invoke();
       };

      IdleTimer.Start();

      OrchestrationService.ViewShow("perks_thanks_view", perksThanksInfo);
    }

    /// <summary>
    /// Single-button view where continue and timeout differ only in the result they record.
    /// </summary>
    private void ShowAlreadyMemberDialog(Action continueAction)
    {
      SimpleInfoWithSignUpFlow simpleInfo = new SimpleInfoWithSignUpFlow
      {
        SignUpFlowContext = _signUpFlowContext,
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          _signupFlowResult.AlreadyPerksMemberResult = SignupResult.Accepted;
          continueAction?.Invoke();
        }
      };

      _timeoutAction = () =>
      {
        IdleTimer.Stop();
        _signupFlowResult.AlreadyPerksMemberResult = SignupResult.Timeout;
        continueAction?.Invoke();
      };

      IdleTimer.Start();
      OrchestrationService.ViewShow("perks_signup_already_member_view", simpleInfo);
    }

    /// <summary>
    /// Each outcome sends exactly one kiosk opt-in message: accepted on continue, declined on
    /// cancel, ignored on timeout. PerksDeclined tells the view whether the perks prompt was
    /// canceled.
    /// </summary>
    private void ShowEmailMarketingOptin(Action continueAction)
    {
      PerksSignupAlreadyMemberOptInViewInfo viewInfo = new PerksSignupAlreadyMemberOptInViewInfo
      {
        EmailAddress = _emailAddress,
        PerksDeclined = _signupFlowResult.PerksSignupResult == SignupResult.Canceled,
        SignUpFlowContext = _signUpFlowContext,
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          _signupFlowResult.MarketingEmailSignupResult = SignupResult.Accepted;
          SignupFunctions.SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId.Accepted_Marketing_Opt_In, _confirmationStatus, _emailAddress);
          continueAction?.Invoke();
        },
        CancelAction = () =>
        {
          IdleTimer.Stop();
          _signupFlowResult.MarketingEmailSignupResult = SignupResult.Canceled;
          SignupFunctions.SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId.Declined_Marketing_Opt_In, _confirmationStatus, _emailAddress);
          continueAction?.Invoke();
        }
      };

      _timeoutAction = () =>
      {
        IdleTimer.Stop();
        _signupFlowResult.MarketingEmailSignupResult = SignupResult.Timeout;
        SignupFunctions.SendKioskOptInForMarketingCampaignMessages(KioskOptInItemId.Ignored_Marketing_Opt_In, _confirmationStatus, _emailAddress);
        continueAction?.Invoke();
      };

      IdleTimer.Start();
      OrchestrationService.ViewShow("perks_signup_already_member_optin_view", viewInfo);
    }

    /// <summary>
    /// Records the dialog as presented in the browse session before showing it, so later flows in
    /// that session skip it. Sign-in stores the phone, PIN and text club choice. The ContinueCancel
    /// button records Canceled and a timeout records Timeout; both clear the phone number, so an
    /// account update that follows carries no phone.
    /// </summary>
    private void ShowSignUpForEarlyIdDialog(Action continueAction)
    {
      LogHelper.Instance.Log("Starting login with phone number.");
      WasEarlyIdSignupPresented = true;

      PhoneAndPinInfo phoneInfo = new PhoneAndPinInfo
      {
        SignInCancelButtonType = SignInCancelButtonTypes.ContinueCancel,
        MobilePhoneNumber = _mobilePhoneNumber,
        IsSignUp = true,
        SignUpFlowContext = _signUpFlowContext,
        ShowTextClubOption = !_textClubEnabled,
        IdleTimerName = IdleTimerName,
        SignInAction = (phone, pin, isTextClubChecked) =>
        {
          IdleTimer.Stop();

          _signupFlowResult.PhoneAndPinSignupResult = SignupResult.Accepted;
          _mobilePhoneNumber = phone;
          _pin = pin;
          _optinForTextClub = isTextClubChecked;

          ProcessWPFHit();

          continueAction?.Invoke();
        },
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          ProcessWPFHit();

          _signupFlowResult.PhoneAndPinSignupResult = SignupResult.Canceled;
          _mobilePhoneNumber = null;
          continueAction?.Invoke();
        }
      };

      _timeoutAction = () =>
      {
        IdleTimer?.Stop();
        _signupFlowResult.PhoneAndPinSignupResult = SignupResult.Timeout;
        _mobilePhoneNumber = null;
        continueAction?.Invoke();
      };

      IdleTimer.Start();
      OrchestrationService.ViewShow("phone_and_pin_view", phoneInfo);
    }

    /// <summary>
    /// The popup's two actions end the flow by timeout or normally.
    /// </summary>
    private void ShowUpdateAccountErrorMessage()
    {
      OrchestrationService.SetCurrentUICulture();

      MessagePopupViewController.ShowPerksCreateAccountError(TimeoutSignupFlow, ExitSignupFlow);
    }

    /// <summary>
    /// If the phone view is on top, writes the update error onto its view model, resets both PIN
    /// displays, restarts the timer and shows the view again so the entry can be corrected.
    /// Otherwise it stops the timer and exits the flow.
    /// </summary>
    private void ShowUpdateAccountErrorOnPhoneAndPinView(IUpdateAccountResult result)
    {
      IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
      IViewFrameInstance viewFrameInstance = viewService?.PeekViewFrame();

      if ((viewService != null) && (viewFrameInstance != null))
      {
        if (viewFrameInstance?.ViewFrame.ViewName == "phone_and_pin_view")
        {
          LogHelper.Instance.Log("returning to phone and pin view to display error");

          if (viewFrameInstance.Parameter is PhoneAndPinInfo phoneAndPinInfo)
          {
            if (phoneAndPinInfo.PhoneAndPinViewModel != null)
            {
              phoneAndPinInfo.PhoneAndPinViewModel.MobilePhoneErrorMessageText =  result.ErrorMessage;
              phoneAndPinInfo.PhoneAndPinViewModel.PinDisplayText = Resources.phone_and_pin_default_pin_display;
              phoneAndPinInfo.PhoneAndPinViewModel.PinConfirmDisplayText = Resources.phone_and_pin_default_pin_display;
            }
          }

          IdleTimer?.Start();
          viewService.Show();

          return;
        }
      }

      IdleTimer?.Stop();
      ExitSignupFlow();
    }

    /// <summary>
    /// The view's own idle timer is turned off and the shared timer is used instead. The timeout
    /// action does not stop the timer, because ShowTimeoutDialog stops it before that action can
    /// run.
    /// </summary>
    private void ShowJoinedTextClubView(Action continueAction)
    {
      LogHelper.Instance.Log("Promo to Joined Text Club: starting.");

      SimpleInfo simpleInfo = new SimpleInfo
      {
        UseIdleTimer = false,
        AnalyticsAction = delegate (AnalyticsTypes AnalyticsType)
        {
          ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddButtonPressEvent("TextMessageAlertOK");
        },
        ContinueAction = () =>
        {
          IdleTimer.Stop();
          ProcessWPFHit();

          _signupFlowResult.EarlyIdThanksResult = SignupResult.Accepted;
          continueAction?.Invoke();
        }
      };

      _timeoutAction = () =>
      {
        _signupFlowResult.EarlyIdThanksResult = SignupResult.Timeout;
        continueAction?.Invoke();
      };

      IdleTimer.Start();
      OrchestrationService.ViewShow("join_text_club_promo_view", simpleInfo);
    }

    /// <summary>
    /// Idle timer callback. It stops the timer and asks whether more time is needed. No goes back
    /// from this dialog and runs the current step's _timeoutAction; Yes goes back and restarts the
    /// timer, leaving the step's view and timeout action as they were.
    /// </summary>
    private void ShowTimeoutDialog()
    {
      IdleTimer.Stop();

      IdleTimeoutMessageViewParameter info = new IdleTimeoutMessageViewParameter
      {
        IdleTimerName = IdleTimerName,
        NoAction = () =>
        {
          OrchestrationService.ViewGoBackSafe("need_more_time:first_button");
          _timeoutAction?.Invoke();
        },
        YesAction = () =>
        {
          IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
          OrchestrationService.ViewGoBackSafe("need_more_time:second_button");
          IdleTimer.Start();
        }
      };

      OrchestrationService.ViewShow("idle_timeout_message_view", info);
    }

    /// <summary>
    /// Runs only if perks was accepted, handing the update with the flow's profile number and email
    /// to the personalization service.
    /// </summary>
    private void QueueUpdateAccount(string mobilePhoneNumber, SecureString pin, bool textClubEnabled)
    {
      // Async update account
      if (_signupFlowResult.AcceptedPerksSignup)
      {
        IPersonalizationService personalizationService = ServiceLocator.Instance.GetService<IPersonalizationService>();
        LogHelper.Instance.Log("Putting the call to UpdateAccount on the queue.");
        personalizationService.UpdateAccount(_customerProfileNumber, _emailAddress, mobilePhoneNumber, pin, _signupFlowResult.AcceptedPerksSignup, textClubEnabled, null, true);
      }
    }

    #region Helpers

    /// <summary>
    /// Removes the named idle timer, logs the result as JSON and calls the completion callback.
    /// </summary>
    private void ExitSignupFlow()
    {
      RemoveIdleTimer();

      LogHelper.Instance.Log($"Finished Sign up flow. context: {_signUpFlowContext}. {JsonConvert.SerializeObject(_signupFlowResult)}");
      _callbackAction(_signupFlowResult);
    }

    /// <summary>
    /// Same as ExitSignupFlow, but calls the timeout callback.
    /// </summary>
    private void TimeoutSignupFlow()
    {
      RemoveIdleTimer();

      LogHelper.Instance.Log($"Finished Sign up flow with timeout.  context: {_signUpFlowContext}. {JsonConvert.SerializeObject(_signupFlowResult)}");
      _timeoutCallbackAction(_signupFlowResult);
    }

    /// <summary>
    /// Appends " [Code] Description." for each error to the given text, and returns the text
    /// unchanged for a null list. For example, one error with code 12 and description Bad email on
    /// an empty start gives " [12] Bad email.".
    /// </summary>
    private static string GetErrorsAsString(ErrorList errors, string errorMessages)
    {
      if (errors != null)
      {
        foreach (Error error in errors)
        {
          errorMessages = errorMessages + $" [{error.Code}] {error.Description}.";
        }
      }

      return errorMessages;
    }

    /// <summary>
    /// Passes the button press to the active scene's PrcoessWPFHit when a rendering service exists,
    /// then reports activity for kiosk health either way.
    /// </summary>
    private static void ProcessWPFHit()
    {
      IRenderingService renderingService = ServiceLocator.Instance.GetService<IRenderingService>();

      if (renderingService != null)
      {
        renderingService.ActiveScene.PrcoessWPFHit();
      }

      PostHealthActivity();
    }

    private static void PostHealthActivity()
    {
      // Both health services are optional; each missing one is skipped.
      ServiceLocator.Instance.GetService<ITouchScreenHealth>()?.PostActivity();
      ServiceLocator.Instance.GetService<IViewHealth>()?.PostActivity("Button Press", string.Empty, string.Empty);
    }

    /// <summary>
    /// Creates the shared named timer with ShowTimeoutDialog as its callback. The wait comes from
    /// TTSGetTimeout for Medium, with 60000 passed as its second argument, and it is replaced when
    /// text-to-speech is enabled.
    /// </summary>
    private void ConfigureIdleTimer()
    {
      IdleTimer = ServiceLocator.Instance.GetService<IIdleTimerService>().CreateIdleTimer(IdleTimerName);

      int waitTime = OrchestrationService.TTSGetTimeout("Medium", 60000);

      if (ServiceLocator.Instance.GetService<ITextToSpeechService>()?.TTSEnabled == true)
      {
        waitTime = 90000;//90 seconds for medium type when tts is enabled.
      }

      IdleTimer.Initialize(waitTime, ShowTimeoutDialog);
    }

    private static void RemoveIdleTimer()
    {
      ServiceLocator.Instance.GetService<IIdleTimerService>().RemoveIdleTimer(IdleTimerName);
    }

    /// <summary>
    /// Applies the same verified-or-profile check as ProcessConfirmEmailResult, but to the result
    /// cached in the session; a cached failed result gives false.
    /// </summary>
    private bool HasSuccessfulEmailConfirmResult
    {
      get
      {
        if ((Session.Session.Instance?.EmailConfirmResult != null) && Session.Session.Instance.EmailConfirmResult.Success)
        {
          return (Session.Session.Instance.EmailConfirmResult.EmailVerified == true) || !string.IsNullOrWhiteSpace(Session.Session.Instance.EmailConfirmResult.CustomerProfileNumber);
        }

        return false;
      }
    }

    /// <summary>
    /// Read from the browse session's signup state; false when any part of that chain is null.
    /// </summary>
    private bool WasPerksSignupOfferPresented => (Session.Session.Instance?.BrowseState?.SignupFlowState?.WasPerksSignupOfferPresented == true);

    /// <summary>
    /// Kept in the browse session so the early ID dialog appears at most once per session; the
    /// setter does nothing when there is no signup state.
    /// </summary>
    private bool WasEarlyIdSignupPresented
    {
      get
      {
        return (Session.Session.Instance?.BrowseState?.SignupFlowState?.WasEarlyIdSignupPresented == true);
      }

      set
      {
        if (Session.Session.Instance?.BrowseState?.SignupFlowState != null)
        {
          Session.Session.Instance.BrowseState.SignupFlowState.WasEarlyIdSignupPresented = value;
        }
      }
    }

    /// <summary>
    /// Navigation and Nav are the flows that return to the keyboard after a failed email and that
    /// can show the already-member dialog.
    /// </summary>
    private bool UserInvokedSignUp => (_signUpFlowContext == SignUpFlowContext.Navigation) || (_signUpFlowContext == SignUpFlowContext.Nav);

    /// <summary>
    /// Static, so all flows share one timer reference; ConfigureIdleTimer replaces it at each flow
    /// start.
    /// </summary>
    private static IIdleTimer IdleTimer { get; set; }

    #endregion

    /// <summary>
    /// Message and comment pair used for the standard perks thanks in the Nav context.
    /// </summary>
    private class ThanksDialogStrings
    {
      public string Message { get; set; }
      public string Comment { get; set; }
    }
  }
}
