/*
 * Static helpers that run the kiosk's customer sign-in, sign-up, loyalty and post-checkout prompt
 * screens. A sign-in dialog wraps a flow-specific continuation in
 * AfterEmailOrPhoneAndPinSignInAction. The email and phone screens hand their credentials to
 * StartLoginProcess, which shows a please-wait view, records the start time and calls the kiosk
 * client service. ProcessLoginResult then holds that view for at least 4.5 seconds. On the UI
 * scheduler it stores the new personalization session, re-stamps cart items from the recommended
 * titles and invokes the caller's continuation. The Brarito+ product and the login start time live
 * in static fields, so each is shared by every caller and the latest write wins.
 */
using DeviceService.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Transaction;
using Brarito.Rental.Model.TransactionEntity;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.Controllers
{
  /// <summary>
  /// Holds only static members, so every caller shares the two static fields below and no instance
  /// is ever needed.
  /// </summary>
  public class PersonalizationFunctions
  {
    #region BraritoPlus

    /// <summary>
    /// Set by ShowBraritoPlusSignInSignUpDialog and read later by AfterBraritoPlusSignInAction and
    /// BraritoPlusSignUpAction, so those callbacks use whichever product was passed to the most
    /// recent dialog.
    /// </summary>
    private static IBraritoPlusSubscriptionProduct _braritoPlusSubscriptionProduct;
    /// <summary>
    /// Written by StartLoginProcess just before the login request and read by ProcessLoginResult to
    /// work out how long the please-wait view must stay up; a second login started meanwhile
    /// overwrites it.
    /// </summary>
    private static DateTime _loginStartTime;

    //EarlyId
    public const string EARLY_ID_INDICATOR = "EarlyIdIndicator";
    /// <summary>
    /// These keys name the cart property-bag entry that ProcessLoginResult sets to "true" after a
    /// login: the Apple key for an Apple wallet, the Google key for a Google wallet, and the
    /// indicator key for every other wallet type.
    /// </summary>
    public const string EARLY_ID_APPLE = "EarlyIdApple";
    public const string EARLY_ID_GOOGLE = "EarlyIdGoogle";

    #endregion BraritoPlus

    #region Properties

    /// <summary>
    /// Reads only the session's flag, so it is false when there is no session, no personalization
    /// session, or the customer is logged out.
    /// </summary>
    public static bool IsSignedIn => Session.Session.Instance?.PersonalizationSession?.IsLoggedIn ?? false;
    /// <summary>
    /// Offers sign-in only to a customer who is not yet signed in, and only when the
    /// personalization service exists and reports Early ID enabled; a missing service gives false.
    /// </summary>
    public static bool IsSignInEnabled => !IsSignedIn && (ServiceLocator.Instance.GetService<IPersonalizationService>()?.IsEarlyIdEnabled ?? false);
    public static bool IsLoyaltyEnabled => ServiceLocator.Instance.GetService<IPersonalizationService>()?.IsLoyaltyEnabled ?? false;
    /// <summary>
    /// Needs a signed-in customer, loyalty enabled, a loyalty session and no loyalty sign-in error;
    /// IsLoyaltySignInError covers the case where the loyalty session exists but its SignInError is
    /// set.
    /// </summary>
    public static bool IsLoyaltySignedIn => IsSignedIn && IsLoyaltyEnabled && null != Session.Session.Instance?.PersonalizationSession?.LoyaltySession && !Session.Session.Instance.PersonalizationSession.LoyaltySession.SignInError;


    /// <summary>
    /// The customer is eligible only if one of the session's eligible plan ids matches a
    /// BraritoPlus product from the data service, and the customer has no active subscription. A
    /// missing service, product list or id list makes the result false.
    /// </summary>
    public static bool CanAddBraritoPlusSubscription()
    {
      var isEligible = false;
      var personalizationSession = Session.Session.Instance?.PersonalizationSession;
      List<ISubscriptionProduct> subscriptionProducts = null;
      var dataService = ServiceLocator.Instance.GetService<IDataService>();
      // With no data service the out argument is never written, so subscriptionProducts stays null
      // and the loop below is skipped, leaving the result false.
      dataService?.GetSubscriptionProducts(out subscriptionProducts);
      if (null != personalizationSession?.SubscriptionData?.EligibleSubscriptionPlanIds && null != subscriptionProducts)
        foreach (var eachEligibleSubscriptionPlanId in personalizationSession.SubscriptionData.EligibleSubscriptionPlanIds)
        {
          // For example, eligible ids {7, 9} and a BraritoPlus product with SubscriptionId 9: id 7
          // finds no match, id 9 matches, and the loop stops there. A product of another
          // subscription type with id 7 would not count.
          if (subscriptionProducts.Any(x => (x.SubscriptionType == Model.KioskProduct.SubscriptionType.BraritoPlus && x.SubscriptionId == eachEligibleSubscriptionPlanId)))
          {
            isEligible = true;
            break;
          }
        }

      // An active subscription overrides eligibility, so a customer who already subscribes always
      // gets false.
      return !(personalizationSession?.BraritoPlusSession?.HasActiveSubscription ?? false) && isEligible;
    }

    public static void ShowBraritoPlusSignInSignUpDialog(IBraritoPlusSubscriptionProduct braritoPlusSubscriptionProduct)
    {
      // The product must be stored before the view is shown, because both the sign-in continuation
      // and the sign-up action run later and read it from the static field.
      _braritoPlusSubscriptionProduct = braritoPlusSubscriptionProduct;
      var signInViewParameters = new SignInViewParameters
      {
        AfterSignInAction = (LoginType loginType, ILoginResult loginResult) =>
        {
          AfterEmailOrPhoneAndPinSignInAction(loginType, loginResult, AfterBraritoPlusSignInAction);
        },
        SignUpAction = BraritoPlusSignUpAction,
        SignUpType = SignUpType.BraritoPlus
      };

      // The sign-in view runs AfterSignInAction when a login ends and SignUpAction when the
      // customer picks sign-up instead.
      OrchestrationService.ViewShow(SignInViewController.ViewName, signInViewParameters);
    }

    /// <summary>
    /// As the Brarito+ dialog: signing in or signing up both go on to the Starz sign-up of the product.
    /// </summary>
    public static void ShowStarzSignInSignUpDialog(IStarzSubscriptionProduct starzSubscriptionProduct)
    {
      var signInViewParameters = new SignInViewParameters
      {
        AfterSignInAction = (LoginType loginType, ILoginResult loginResult) =>
        {
          // The continuation ignores the login type and result, and the product is captured in the
          // closure, so this dialog does not touch the static Brarito+ field.
          AfterEmailOrPhoneAndPinSignInAction(loginType, loginResult, (type, result) => Starz.StarzSignupService.StartStarzSignup(starzSubscriptionProduct));
        },
        SignUpAction = () => Starz.StarzSignupService.StartStarzSignup(starzSubscriptionProduct),
        SignUpType = SignUpType.Starz
      };

      OrchestrationService.ViewShow(SignInViewController.ViewName, signInViewParameters);
    }

    /// <summary>
    /// The comparison with true makes a missing loyalty session, and so a null SignInError, count
    /// as no error.
    /// </summary>
    public static bool IsLoyaltySignInError => IsSignedIn && IsLoyaltyEnabled && Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.SignInError == true;

    /// <summary>
    /// Null when nobody is signed in or there is no loyalty session; otherwise the loyalty
    /// session's balance.
    /// </summary>
    public static int? LoyaltyPointsBalance => !IsSignedIn ? null : Session.Session.Instance?.PersonalizationSession?.LoyaltySession?.PointsBalance;

    #endregion Properties

    /// <summary>
    /// The plain sign-in path: after login it runs AfterRegularSignInAction, and its sign-up button
    /// starts the Perks sign-up flow.
    /// </summary>
    public static void ShowRegularSignInSignUpDialog()
    {
      var signInViewParameters = new SignInViewParameters
      {
        AfterSignInAction = (LoginType loginType, ILoginResult loginResult) =>
        {
          AfterEmailOrPhoneAndPinSignInAction(loginType, loginResult, AfterRegularSignInAction);
        },
        SignUpAction = RegularSignUpAction,
        SignUpType = SignUpType.Perks
      };

      OrchestrationService.ViewShow(SignInViewController.ViewName, signInViewParameters);
    }

    private static void RegularSignUpAction()
    {
      var viewService = ServiceLocator.Instance.GetService<IViewService>();
      // The view on top when sign-up starts is captured here, so a confirmed sign-up unwinds back
      // to it later.
      var parentView = viewService.Peek();
      var perksConfirmService = ServiceLocator.Instance.GetService<IPerksSignupService>();
      // If no sign-up service is registered, nothing starts and the sign-in view stays on screen.
      perksConfirmService?.StartSignupFlow(OnPerksSignupConfirm, SignUpFlowContext.Perks, OnPerksSignupExit);

      void OnPerksSignupConfirm(ISignupFlowResult signupFlowResult)
      {
        OrchestrationService.UnwindToSafe(parentView, true, "SignInViewController sign up");
      }

      void OnPerksSignupExit(ISignupFlowResult signupFlowResult)
      {
        // Leaving the sign-up flow without confirming runs the idle timer's session-expiry
        // callback rather than returning to the previous view.
        OrchestrationService.InvokeIdleTimerExpireSessionCallback();
      }
    }

    /// <summary>
    /// Handles three outcomes: a usable login goes on to the continuation, a loyalty outage shows a
    /// warning and then goes on, and any other result writes the error back into the credential
    /// view the customer is still on.
    /// </summary>
    private static void AfterEmailOrPhoneAndPinSignInAction(LoginType loginType, ILoginResult loginResult,
      Action<LoginType, ILoginResult> afterLoginAction)
    {
      // The order of these branches matters. Success and AccountCreationIncomplete are handled
      // first, and only then LoyaltyIsDown. A null result falls through to the error branch at
      // the end.
      if (null != loginResult && (loginResult.Success || KioskLoginResponseErrors.AccountCreationIncomplete == loginResult.KioskLoginResponseError))
      {
        // The keyboard or phone view is removed and the idle timer stopped before the thanks view
        // or the continuation takes over the screen.
        OrchestrationService.ViewGoBackSafe("Login process finished - pop keyboard / phone view");
        OrchestrationService.StopIdleTimer("idle_timer");

        // The choice rests on the session's login flag, not on loginResult.Success. When the
        // session is not logged in, the thanks view is skipped and the continuation runs at once.
        if (IsSignedIn)
        {
          // The thanks view shows the login email and waits 3 seconds, then runs ContinueAction,
          // which passes the original type and result to the continuation.
          var parameters = new SignInThanksViewParameters
          {
            DelaySeconds = 3,
            EmailAddress = loginResult.PersonalizationSession.LoginEmailAddress,
            ContinueAction = () => { afterLoginAction?.Invoke(loginType, loginResult); }
          };
          OrchestrationService.ViewShow(SignInThanksViewController.ViewName, parameters);
        }
        else
        {
          afterLoginAction?.Invoke(loginType, loginResult);
        }
      }
      else if (null != loginResult && loginResult.KioskLoginResponseError == KioskLoginResponseErrors.LoyaltyIsDown)
      {
        // ProcessLoginResult stores the session only on success or incomplete account creation, so
        // this branch stores it itself to keep the customer signed in despite the loyalty outage.
        if (null != Session.Session.Instance)
          Session.Session.Instance.PersonalizationSession = loginResult.PersonalizationSession;

        OrchestrationService.ViewGoBackSafe("Login process finished - pop Keyboard view / phone and pin view", true);
        // The continuation runs whether the loyalty-down popup times out or is dismissed.
        ShowLoyaltyIsDownOnLoginDialog(() => { afterLoginAction?.Invoke(loginType, loginResult); });
      }
      else
      {
        // With no view service or no frame on the stack, nothing is shown and the customer gets no
        // error message.
        var viewService = ServiceLocator.Instance.GetService<IViewService>();
        var viewFrameInstance = viewService?.PeekViewFrame();
        if (null != viewService && null != viewFrameInstance)
        {
          // The error goes into the frame's own parameter object, so the view that is redisplayed
          // below shows it. The phone-and-pin model also has its displays reset.
          if (viewFrameInstance?.ViewFrame.ViewName == PhoneAndPinViewController.ViewName)
          {
            LogHelper.Instance.Log($"returning to phone and pin view to display error");
            var phoneAndPinInfo = viewFrameInstance.Parameter as PhoneAndPinInfo;
            if (null != phoneAndPinInfo?.PhoneAndPinViewModel)
            {
              phoneAndPinInfo.PhoneAndPinViewModel.ErrorMessageText = loginResult?.ErrorMessage;
              phoneAndPinInfo.PhoneAndPinViewModel.SetDefaultDisplays();
            }
          }
          else
          {
            LogHelper.Instance.Log($"returning to keyboard view to display error");
            // Any frame that is not the phone-and-pin view is treated as the keyboard view, but it
            // is only changed when its parameter really is a KeyboardInfo.
            if (viewFrameInstance.Parameter is KeyboardInfo keyboardInfo)
            {
              keyboardInfo.ErrorMessage = loginResult?.ErrorMessage;
              // The typed text and code are cleared so the customer re-enters both after a failed
              // email login.
              keyboardInfo.KeyboardText = string.Empty;
              keyboardInfo.KeyboardCode = string.Empty;
            }
          }
          // Re-renders the frame whose parameters were just changed.
          viewService.Show();
        }
      }
    }

    public static void AfterRegularSignInAction(LoginType loginType, ILoginResult loginResult)
    {
      // Only a success or an incomplete account creation goes further; every other result ends
      // here with no action, because AfterEmailOrPhoneAndPinSignInAction has already handled the
      // error.
      if ((loginResult?.Success ?? false) || (KioskLoginResponseErrors.AccountCreationIncomplete == loginResult.KioskLoginResponseError))
      {
        if (IsSignedIn && loginType == LoginType.Email)
        {
          // The same callback is used for both confirming and leaving the Perks flow. Either way
          // it unwinds to the cart or browse view, if one is on the stack, and then offers
          // recommended titles.
          Action<ISignupFlowResult> onSignUpComplete = (signupFlowResult) =>
          {
            var unwindToViewFrameInstance = GetAfterSignInUnwindToView();
            if (null != unwindToViewFrameInstance)
            {
              OrchestrationService.UnwindToSafe(unwindToViewFrameInstance?.ViewFrame?.ViewName, true, "sign_up_flow_return");
            }

            ShowRecommendedTitlesIfNeeded(loginResult);
          };

          var perksConfirmService = ServiceLocator.Instance.GetService<IPerksSignupService>();
          // This passes the context type's default value, while RegularSignUpAction passes
          // SignUpFlowContext.Perks.
          perksConfirmService?.StartSignupFlow(onSignUpComplete, default(SignUpFlowContext), onSignUpComplete);
        }
        else if (IsSignedIn && loginType == LoginType.CustomerProfile)
        {
          // A wallet-pass login skips the sign-up flow. Unlike the email branch, recommended
          // titles are offered only when a cart or browse frame was found to unwind to.
          var unwindToViewFrameInstance = GetAfterSignInUnwindToView();
          if (null != unwindToViewFrameInstance)
          {
            OrchestrationService.UnwindToSafe(unwindToViewFrameInstance?.ViewFrame?.ViewName, true, "sign_up_flow_return");
            ShowRecommendedTitlesIfNeeded(loginResult);
          }
        }
        else if (IsSignedIn)
        {
          // A phone-and-pin login leaves the view stack as it is and only offers recommendations.
          ShowRecommendedTitlesIfNeeded(loginResult);
        }
      }
    }

    private static IViewFrameInstance GetAfterSignInUnwindToView()
    {
      // The shopping cart frame wins over browse. The result is null when neither is on the stack,
      // and callers then skip the unwind.
      var unwindToViewFrameInstance = OrchestrationService.PeekViewFrameByName(ShoppingCartViewController.ViewName, out _);
      if (null == unwindToViewFrameInstance)
      {
        unwindToViewFrameInstance = OrchestrationService.PeekViewFrameByName(BrowseViewController.ViewName, out _);
      }

      return unwindToViewFrameInstance;
    }


    public static void AfterBraritoPlusSignInAction(LoginType loginType, ILoginResult loginResult)
    {
      // Both parameters are ignored; the product comes from the static field set when the dialog
      // opened.
      BraritoPlus.BraritoPlusSignupService.StartBraritoPlusSignup(_braritoPlusSubscriptionProduct);
    }

    private static void BraritoPlusSignUpAction()
    {
      BraritoPlus.BraritoPlusSignupService.StartBraritoPlusSignup(_braritoPlusSubscriptionProduct);
    }

    public static void ShowEmailLogin(SignInCancelButtonTypes signInCancelButtonType, Action<LoginType, ILoginResult> afterLoginAction)
    {
      LogHelper.Instance.Log("Starting login with email.");
      // The forgot-password modal only tells the customer what to do. Both its timeout and its
      // continue just go back to the keyboard view.
      Action forgotPasswordAction = () =>
      {
        MessagePopupViewController.ShowForgotPasswordModal(() => { OrchestrationService.ViewGoBackSafe("Forgot Password modal time out"); },
          () => { OrchestrationService.ViewGoBackSafe("Forgot Password modal continue"); });
      };
      Action cancelAction = () => { OrchestrationService.ViewGoBackSafe("Email login cancel"); };
      // The password stays a SecureString all the way into StartLoginProcess.
      Action<string, System.Security.SecureString> continueCodeAction = (string emailAddress, System.Security.SecureString password) =>
      {
        // Only the email and password are passed, so StartLoginProcess picks Email when the
        // address is non-empty. An empty address with no profile number would fall through to
        // PhoneAndPin.
        StartLoginProcess(emailAddress, password, null, null, null, WalletType.Default, afterLoginAction);
      };
      // Entries are capped at 64 characters and checked by IsValidEmailAndCode before
      // ContinueCodeAction runs.
      OrchestrationService.ViewShow(KeyboardSignInViewController.ViewName, new KeyboardInfo
      {
        MaxLength = 64,
        KeyboardText = string.Empty,
        KeepKeyboardTextOnInitialErrorMessage = true,
        ForgotPasswordAction = forgotPasswordAction,
        CancelAction = cancelAction,
        IsValidEntries = ValidationServices.IsValidEmailAndCode,
        SignInCancelButtonType = signInCancelButtonType,
        ContinueCodeAction = continueCodeAction
      });
    }

    public static void ShowPhoneNumberLogin(SignInCancelButtonTypes signInCancelButtonType, Action<LoginType, ILoginResult> afterLoginAction)
    {
      LogHelper.Instance.Log("Starting login with phone number.");
      // The text-club choice that the phone view passes in is not used by the login.
      void SignInAction(string phone, System.Security.SecureString pin, bool textClub)
      {
        StartLoginProcess(null, null, phone, pin, null, WalletType.Default, afterLoginAction);
      }

      OrchestrationService.ViewShow(PhoneAndPinViewController.ViewName, new PhoneAndPinInfo
      {
        SignInCancelButtonType = signInCancelButtonType,
        SignInAction = SignInAction,
        IsSignUp = false
      });
    }

    /// <summary>
    /// Three callbacks, in order: timeout, back and sign out. Only the sign-out callback changes
    /// any state.
    /// </summary>
    public static void ShowLogoutDialog()
    {
      MessagePopupViewController.ShowLogOutWarning(() => { OrchestrationService.ViewGoBackSafe("Message view Timed out."); },
        () =>
        {
          AnalyticsService?.AddButtonPressEvent("PersonalizationFunctionsSignOutBack");
          OrchestrationService.ViewGoBackSafe("Sign Out view:hide()");
        },
        () =>
        {
          AnalyticsService?.AddButtonPressEvent("PersonalizationFunctionsSignOut");
          // The loyalty points records are cleared from the cart before the session is closed, and
          // the new rental session is started last.
          Session.Session.Instance?.PersonalizationSession?.LogOut();
          if (null != Session.Session.Instance)
            Session.Session.Instance.EmailConfirmResult = null;
          var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
          rentalShoppingCartService?.CurrentRentalShoppingCart.ClearAllLoyaltyPointsRecords();
          LogHelper.Instance.Log("User has signed out.  Closing session and returning to welcome screen.");
          var braritoRental = ServiceLocator.Instance.GetService<IBraritoRental>();
          braritoRental?.CloseOpenSessionAndStartNewRentalSession(null, true);
        }
      );
    }

    public static void ShowLoyaltyIsDownDialog()
    {
      MessagePopupViewController.ShowLoyaltyIsDownMessage(() => { OrchestrationService.ViewGoBackSafe("Loyalty is down message popup timeout"); },
        () => { OrchestrationService.ViewGoBackSafe("Loyalty is down message popup continue"); });
    }

    /// <summary>
    /// Both the timeout and the continue path go back first and then run continueAction, so the
    /// login flow goes on either way.
    /// </summary>
    public static void ShowLoyaltyIsDownOnLoginDialog(Action continueAction)
    {
      MessagePopupViewController.ShowLoyaltyIsDownOnLoginMessage(
        () =>
        {
          OrchestrationService.ViewGoBackSafe("Loyalty is down on login message popup timeout");
          continueAction?.Invoke();
        },
        () =>
        {
          OrchestrationService.ViewGoBackSafe("Loyalty is down on login message popup continue");
          continueAction?.Invoke();
        });
    }

    /// <summary>
    /// Looked up on every use; it can be null when no analytics service is registered, hence the
    /// null-conditional calls.
    /// </summary>
    private static IAnalyticsService AnalyticsService => ServiceLocator.Instance.GetService<IAnalyticsService>();

    /// <summary>
    /// A login by the phone wallet's pass, which carries the customer's profile number.
    /// </summary>
    public static void StartLoginProcess(string vasIdentifier, WalletType walletType, Action<LoginType, ILoginResult> afterLoginAction)
    {
      // Only the profile number is set. A non-empty vasIdentifier makes this a CustomerProfile
      // login; a null or empty one would fall through to PhoneAndPin with a null phone number.
      StartLoginProcess(null, null, null, null, vasIdentifier, walletType, afterLoginAction);
    }

    public static void StartLoginProcess(string emailAddress, System.Security.SecureString password, string phoneNumber,
      System.Security.SecureString pin, string customerProfileNumber, WalletType walletType, Action<LoginType, ILoginResult> afterLoginAction)
    {
      var loginType = !String.IsNullOrEmpty(customerProfileNumber)
        ? LoginType.CustomerProfile
        : !String.IsNullOrEmpty(emailAddress)
          ? LoginType.Email
          : LoginType.PhoneAndPin;

      // Only a wallet-pass login gets the perks-pass message; the others show the please-wait view
      // with no parameters.
      OrchestrationService.ViewShow(PleaseWaitController.ViewName, loginType == LoginType.CustomerProfile
        ? new PleaseWaitParameters {MessageText = Resources.please_wait_processing_perks_pass}
        : null);

      var personalizationService = ServiceLocator.Instance.GetService<IPersonalizationService>();
      var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();

      // The clock starts before the request is sent, so the minimum wait in ProcessLoginResult
      // includes the server's response time.
      _loginStartTime = DateTime.Now;

      // Every login route sends its result through ProcessLoginResult, which in turn calls
      // afterLoginAction.
      var afterLoginAllOk = new Action<ILoginResult>(loginResult =>
      {
        ProcessLoginResult(loginResult, loginType, walletType, afterLoginAction);
      });
      // If the kiosk client service or its CustomerProfile is missing, no request is made and the
      // callback is never called.
      if (loginType == LoginType.CustomerProfile)
      {
        kioskClientService?.CustomerProfile?.LoginWithCustomerProfileNumber(customerProfileNumber, afterLoginAllOk);
      }
      else if (loginType == LoginType.Email)
      {
        kioskClientService?.CustomerProfile?.LoginWithEmail(emailAddress, password, afterLoginAllOk);
      }
      else
      {
        kioskClientService?.CustomerProfile?.LoginWithPhoneNumber(phoneNumber, pin, afterLoginAllOk);
      }
    }

    private static void ProcessLoginResult(ILoginResult loginResult, LoginType loginType, WalletType walletType, Action<LoginType, ILoginResult> afterLoginAction)
    {
      //Note: Keep the please wait view displaying for at least 4.5 seconds so user can read the message
      var timeRemaining = _loginStartTime.AddMilliseconds(4500).Subtract(DateTime.Now);
      // For example, a reply after 1.2 seconds leaves about 3.3 seconds to wait. A reply after 5
      // seconds gives a negative span, so the delay is skipped.
      Task.Run(async () =>
      {
        if (timeRemaining > new TimeSpan(0))
        {
          await Task.Delay(timeRemaining);
        }
      }).ContinueWith(t =>
      {
        // The continuation runs on the view service's UI scheduler, so the view and session
        // changes below happen on the UI thread.
        LogHelper.Instance.Log($"Processing login result: success={loginResult?.Success} responseError={loginResult?.KioskLoginResponseError}");

        var loginEvent = new LoginEvent
        {
          Success = loginResult?.Success ?? false,
          LoginType = loginType.ToString(),
          WalletType = walletType.ToString(),
          Error = loginResult?.KioskLoginResponseError.ToString() ?? KioskLoginResponseErrors.None.ToString()
        };

        ServiceLocator.Instance?.GetService<IAnalyticsService>()?.AddViewEvent(loginEvent);
        var viewService = ServiceLocator.Instance.GetService<IViewService>();
        // The please-wait view is popped before any outcome is handled, so the continuation sees
        // the credential view, or whatever was under it, on top.
        OrchestrationService.ViewGoBackSafe("Login process finished - pop PleaseWaitView", true);

        // An incomplete account creation is treated like a success here, which is why Success is
        // then forced to true.
        if (null != loginResult && (loginResult.Success || (KioskLoginResponseErrors.AccountCreationIncomplete == loginResult.KioskLoginResponseError)))
        {
          if ((null != Session.Session.Instance))
          {
            // normalize this to make code below cleaner for getting perks data back
            loginResult.Success = true;
            // The login's session replaces whatever personalization session the kiosk session
            // held.
            Session.Session.Instance.PersonalizationSession = loginResult.PersonalizationSession;
            Session.Session.Instance.BrowseState.ShowBraritoPlusTooltip = BraritoPlusFunctions.IsFreeOneNightRentalAvailable;
            Session.Session.Instance.UserInfo = new UserInfo() {Email = loginResult.PersonalizationSession.LoginEmailAddress};
            var braritoPlusActive = Session.Session.Instance?.PersonalizationSession?.BraritoPlusSession?.HasActiveSubscription ?? false;
            if (braritoPlusActive)
            {
              // The rental return time is taken from the Brarito+ session only when that
              // subscription is active; otherwise it is left unchanged.
              Session.Session.Instance.RentalReturnTime = Session.Session.Instance.PersonalizationSession.BraritoPlusSession.RentalReturnTime;
            }
            // Items already in the cart get offer codes, query ids and tags looked up in the new
            // session's recommended titles. Items with no match are set to null.
            CheckCartForOfferCodes();
            CheckCartForTivoQueryId();
            CheckCartForPersonalizationTitleTags();
            OrchestrationService.AnalyticsAddLoggedInCustomerProfileNumber(loginResult.PersonalizationSession?.CustomerProfileNumber);
          }

          IShoppingSession session = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetCurrentSession();

          string EarlyIdType = EARLY_ID_INDICATOR;
          if (WalletType.Apple == walletType)
          {
            EarlyIdType = EARLY_ID_APPLE;
          }
          else if (WalletType.Google == walletType)
          {
            EarlyIdType = EARLY_ID_GOOGLE;
          }

          // Only the key that matches the wallet type is written; a missing shopping session or
          // cart skips this.
          session?.ShoppingCart?.SetPropertyBagEntry(EarlyIdType, "true");

          OrchestrationService.ResetApplicationIdleTimerTimeout();
        }

        // Runs for every outcome, including failures and a null result, so each continuation must
        // check the result itself.
        afterLoginAction?.Invoke(loginType, loginResult);
      }, ServiceLocator.Instance.GetService<IViewService>()?.UITaskScheduler);
    }

    public static void ShowRecommendedTitlesIfNeeded(ILoginResult loginResult)
    {
      var recommendTitlesFound = false;
      // Requires a cart that is known not to be full, because a missing cart service makes the
      // comparison false, and a non-empty first list of recommended titles. Only that first list
      // is ever used.
      if (ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart?.IsFull == false
          && loginResult.PersonalizationSession.RecommendedTitles != null && loginResult.PersonalizationSession.RecommendedTitles.Count > 0
          && loginResult.PersonalizationSession.RecommendedTitles[0] != null && loginResult.PersonalizationSession.RecommendedTitles[0].Count > 0)
      {
        // In accessible mode the titles are unrolled by the popup controller before browse items
        // are built.
        var unrolledTitles = ApplicationState.Instance.IsADAAccessible
          ? RecommendedTitlesPopupViewController.UnrollRecommendedTitles(loginResult.PersonalizationSession.RecommendedTitles[0])
          : loginResult.PersonalizationSession.RecommendedTitles[0];

        // Up to 20 titles are turned into browse items, and the popup is shown only if at least
        // one item results.
        var numTitles = 20;
        var recommendedBrowseItems = RecommendedTitlesPopupViewController.CreateBrowseItemsFromRecommendedTitles(unrolledTitles, numTitles);
        if (recommendedBrowseItems != null && recommendedBrowseItems.Count > 0)
        {
          var recommendedTitlesPopupInfo = new RecommendedTitlesPopupInfo
          {
            RecommendedTitles = unrolledTitles,
            NumberOfTitlesToShow = numTitles,
            ShownFromView = PerksConfirmViewController.ViewName,
          };
          recommendTitlesFound = true;
          OrchestrationService.ViewShow(RecommendedTitlesPopupViewController.ViewName, recommendedTitlesPopupInfo);
        }
      }
      // The idle timer is restarted only when no popup was shown and the browse view is on top;
      // other screens leave it as it was.
      if (!recommendTitlesFound && OrchestrationService.PeekView() == BrowseViewController.ViewName)
      {
        OrchestrationService.StartIdleTimer("idle_timer");
      }
    }

    private static void CheckCartForOfferCodes()
    {
      // Each of the three cart checks overwrites the field on every item, so a title with no
      // recommendation loses any value it had.
      var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().CurrentRentalShoppingCart;
      if (null != rentalShoppingCart && rentalShoppingCart.TitleItems.Count > 0)
      {
        foreach (var titleItem in rentalShoppingCart.TitleItems)
        {
          titleItem.OfferCode = GetLoyaltyOfferCode(titleItem.TitleProduct);
        }
      }
    }

    private static void CheckCartForTivoQueryId()
    {
      var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().CurrentRentalShoppingCart;
      if (null != rentalShoppingCart && rentalShoppingCart.TitleItems.Count > 0)
      {
        foreach (var titleItem in rentalShoppingCart.TitleItems)
        {
          titleItem.TivoQueryId = GetTivoQueryId(titleItem.TitleProduct);
        }
      }
    }

    private static void CheckCartForPersonalizationTitleTags()
    {
      var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().CurrentRentalShoppingCart;
      if (null != rentalShoppingCart && rentalShoppingCart.TitleItems.Count > 0)
      {
        foreach (var titleItem in rentalShoppingCart.TitleItems)
        {
          titleItem.PersonalizationTitleTags = GetPersonalizationTitleTags(titleItem.TitleProduct);
        }
      }
    }

    public static void ShowMyPointsError()
    {
      MessagePopupViewController.ShowMyPointsError(() =>
        {
          AnalyticsService?.AddButtonPressEvent("PersonalizationFunctionsNotEnoughPointsGotit");
          OrchestrationService.ViewGoBackSafe("Message button GotIt pressed");
        },
        () => { OrchestrationService.ViewGoBackSafe("Message view Timed out."); });
    }

    public static void ShowNotEnoughPointsError()
    {
      MessagePopupViewController.ShowNotEnoughPointsError(() => { OrchestrationService.ViewGoBackSafe("Message button Okay pressed"); },
        () => { OrchestrationService.ViewGoBackSafe("Message view Timed out."); });
    }

    public static void ShowPerksPassLoginError(ILoginResult loginResult, Action continueAction = null, bool popOnlyOnViewGoback = false)
    {
      OrchestrationService.SetCurrentUICulture();
      var header = Resources.perks_pass_login_generic_error_header;
      var message = Resources.perks_pass_login_generic_error_message;
      if (null != loginResult)
      {
        switch (loginResult.KioskLoginResponseError)
        {
          case KioskLoginResponseErrors.DataMatchFailed:
          case KioskLoginResponseErrors.EmailAddressNotFound:
            header = Resources.perks_pass_login_data_mismatch_header;
            message = Resources.perks_pass_login_data_mismatch_message;
            break;
          case KioskLoginResponseErrors.PresentationError:
          case KioskLoginResponseErrors.ServiceError:
            header = Resources.perks_pass_login_server_failure_header;
            message = Resources.perks_pass_login_server_failure_message;
            break;
          case KioskLoginResponseErrors.ReadError:
            header = Resources.perks_pass_login_read_error_header;
            message = Resources.perks_pass_login_read_error_message;
            break;
          case KioskLoginResponseErrors.NoPassFound:
            header = Resources.mobile_pass_login_google_no_pass_found_error_header;
            message = Resources.mobile_pass_login_google_no_pass_found_error_message;
            break;
          default /*Unknown*/:
            header = Resources.perks_pass_login_generic_error_header;
            message = Resources.perks_pass_login_generic_error_message;
            break;
        }
      }

      var viewService = ServiceLocator.Instance.GetService<IViewService>();
      if (viewService?.UITaskScheduler != null)
        Task.Factory.StartNew(() =>
        {
          if (null != loginResult && KioskLoginResponseErrors.NoPassFound == loginResult.KioskLoginResponseError)
          {
            MessagePopupViewController.ShowMessagePopupViewGoogleNoPassFoundError(() =>
            {
              OrchestrationService.ViewGoBackSafe("Message view Timed out.", popOnlyOnViewGoback);
              continueAction?.Invoke();
            }, () =>
            {
              AnalyticsService?.AddButtonPressEvent("PersonalizationFunctionsPerksPassErrorGotIt");
              OrchestrationService.ViewGoBackSafe("Message button GotIt pressed", popOnlyOnViewGoback);
              continueAction?.Invoke();
            });
          }
          else
          {
            MessagePopupViewController.ShowPerksPassLoginErrorMessage(header, message, () =>
              {
                AnalyticsService?.AddButtonPressEvent("PersonalizationFunctionsPerksPassErrorGotIt");
                OrchestrationService.ViewGoBackSafe("Message button GotIt pressed", popOnlyOnViewGoback);
                continueAction?.Invoke();
              },
              () =>
              {
                OrchestrationService.ViewGoBackSafe("Message view Timed out.", popOnlyOnViewGoback);
                continueAction?.Invoke();
              });
          }
        }, System.Threading.CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);
    }

    /// <summary>
    /// Finds the query id that the rental transaction recorded for this title or its product group,
    /// or null when there is none.
    /// </summary>
    public static string GetTivoQueryIdFromTransactionEntities(ITitleProduct titleProduct)
    {
      var transactionData = Session.Session.Instance?.TransactionData;
      var dataService = ServiceLocator.Instance.GetService<IDataService>();
      var productGroupId = dataService.GetProductGroupId(titleProduct);

      string tivoQueryId = null;
      // Only entities named as TivoQueryId are scanned, in list order, and the first match wins.
      var seRentalTransactionEntities = transactionData?.TransactionEntities.Where(x => x.Name == TransactionEntityPropertyName.TivoQueryId).ToList();
      if (null != seRentalTransactionEntities)
      {
        foreach (var transactionEntity in seRentalTransactionEntities)
        {
          dataService.GetProduct(transactionEntity.TitleId, false, out var transactionEntityTitleProduct);
          var transactionEntityProductGroupId = dataService.GetProductGroupId(transactionEntityTitleProduct);

          // && binds tighter than ||. Two titles match when both product group ids are positive
          // and equal, or when the title ids are the same. For example, with both groups 0, only
          // equal title ids match.
          if (productGroupId > 0 && transactionEntityProductGroupId > 0 && productGroupId == transactionEntityProductGroupId
              || transactionEntity.TitleId == titleProduct.ProductId)
          {
            tivoQueryId = transactionEntity.Value;
            break;
          }
        }
      }
      return tivoQueryId;
    }

    public static string GetLoyaltyOfferCode(ITitleProduct titleProduct)
    {
      // The offer code and the query id are read from the recommended-title list, while the tags
      // come from the matching title entry itself.
      return GetDataFromRecommendedTitlesForGivenTitleProduct(titleProduct, (recommendedTitle, recommendedTitleId) => recommendedTitle.OfferCode);
    }

    public static string GetTivoQueryId(ITitleProduct titleProduct)
    {
      return GetDataFromRecommendedTitlesForGivenTitleProduct(titleProduct, (recommendedTitle, recommendedTitleId) => recommendedTitle.TivoQueryId);
    }

    public static List<string> GetPersonalizationTitleTags(ITitleProduct titleProduct)
    {
      return GetDataFromRecommendedTitlesForGivenTitleProduct(titleProduct,
        (recommendedTitle, recommendedTitleId) => recommendedTitleId.PersonalizationTitleTags);
    }

    /// <summary>
    /// Returns default(T) when nothing matches, which is null for the string and list callers.
    /// </summary>
    private static T GetDataFromRecommendedTitlesForGivenTitleProduct<T>(
      ITitleProduct titleProduct, Func<IRecommendedTitles, IRecommendedTitleId, T> dataToGet)
    {
      T data = default;
      var personalizationSession = Session.Session.Instance?.PersonalizationSession;
      if (null != personalizationSession && null != personalizationSession.RecommendedTitles)
      {
        foreach (var recommendedTitlesList in personalizationSession.RecommendedTitles)
        {
          foreach (var recommendedTitle in recommendedTitlesList)
          {
            // A product-group id is compared with the title's rollup group id, and any other id
            // type with its product id.
            if (recommendedTitle.IdType == RecommendedTitlesIdType.ProductGroupId)
            {
              if (recommendedTitle.Id == titleProduct.TitleRollupProductGroupId)
              {
                data = dataToGet(recommendedTitlesList, recommendedTitle);
                // The break leaves only the inner loop, so the scan goes on through later lists,
                // and a match in a later list replaces an earlier one.
                break;
              }
            }
            else if (recommendedTitle.Id == titleProduct.ProductId)
            {
              data = dataToGet(recommendedTitlesList, recommendedTitle);
              break;
            }
          }
        }
      }

      return data;
    }

    public static void ShowEmailReceiptAddress(string emailAddress)
    {
      LogHelper.Instance.Log("Email Receipt starting.");
      // The popup lasts 8000 ms by default, and the text-to-speech service, when present, may
      // adjust it with its "shorter" setting.
      var timeout = 8000;
      var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      if (null != textToSpeechService)
        timeout = textToSpeechService.GetTimeout("shorter", timeout);

      var timerService = ServiceLocator.Instance.GetService<ITimerService>();
      var lockObject = new object();
      bool hasActionExecuted = false;
      ITimer emailNextTimer = null;
      // The customer's continue and the timer can both call this. The lock and flag make sure it
      // runs only once, closing the view, stopping the timer and moving on to the sign-up prompts.
      void ContinueAction()
      {
        lock (lockObject)
        {
          if (!hasActionExecuted)
          {
            hasActionExecuted = true;
            OrchestrationService.ViewGoBackSafe("email view continue");
            emailNextTimer.Stop();
            timerService?.RemoveTimer("email_next_timer");
            CheckoutFunctions.PromptUserForSignups();
          }
        }
      }

      // The timer is created and started before the view is shown, and it calls ContinueAction
      // once the timeout passes.
      emailNextTimer = timerService?.CreateTimer("email_next_timer", timeout, timeout,
        (state) => ContinueAction());
      emailNextTimer?.Start();

      OrchestrationService.ViewShow(EmailReceiptViewController.ViewName, new EmailReceiptInfo
      {
        ContinueAction = ContinueAction,
        EmailAddress = emailAddress
      });
    }

    public static void ShowSonySweepstakesConfirmationView(IAuthorizeResult authorizeResult, string emailAddress, bool showBraritoSweepstakes)
    {
      // This follows the same single-run pattern as ShowEmailReceiptAddress, with a 10000 ms
      // default timeout.
      var timeout = 10000;
      var textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      if (null != textToSpeechService)
        timeout = textToSpeechService.GetTimeout("shorter", timeout);

      var timerService = ServiceLocator.Instance.GetService<ITimerService>();
      var lockObject = new object();
      bool hasActionExecuted = false;
      ITimer sonySweepstakesConfirmationViewNextTimer = null;
      void ContinueAction()
      {
        lock (lockObject)
        {
          if (!hasActionExecuted)
          {
            hasActionExecuted = true;
            OrchestrationService.ViewGoBackSafe("sony sweepstakes confirmation view continue");
            sonySweepstakesConfirmationViewNextTimer.Stop();
            timerService?.RemoveTimer("sony_sweepstakes_confirmation_view_next_timer");

            // A customer with a profile and a known email goes to the receipt step; otherwise,
            // including when authorizeResult is null, the customer is asked for an email address.
            if ((authorizeResult != null) && authorizeResult.HasProfile && (!String.IsNullOrEmpty(emailAddress)))
            {
              CheckoutFunctions.ShowEmailReceiptIfNeeded(authorizeResult);
            }
            else
            {
              CheckoutFunctions.PromptForEmailAddress(authorizeResult, emailAddress);
            }
          }
        }
      }

      sonySweepstakesConfirmationViewNextTimer = timerService?.CreateTimer("sony_sweepstakes_confirmation_view_next_timer", timeout, timeout,
        (state) => ContinueAction());
      sonySweepstakesConfirmationViewNextTimer?.Start();

      OrchestrationService.ViewShow(SonySweepstakesConfirmationViewController.ViewName, new SonySweepstakesConfirmationViewInfo
      {
        ContinueAction = ContinueAction,
        EmailAddress = emailAddress,
        ShowBraritoSweepstakes = showBraritoSweepstakes
      });
    }

    public static void ShowMemberPerks()
    {
      // Nothing happens unless the loyalty sign-in is valid; IsLoyaltySignedIn already requires a
      // loyalty session, and the null check repeats that guard.
      if (IsLoyaltySignedIn)
      {
        LogHelper.Instance.Log("Member Perks starting.");
        var loyaltySession = Session.Session.Instance?.PersonalizationSession?.LoyaltySession;
        if (null != loyaltySession)
        {
          // The loyalty figures are cast to uint for the view, and cancel just goes back.
          OrchestrationService.ViewShow(MemberPerksViewController.ViewName, new PerksMemberInfo
          {
            CancelAction = () => { OrchestrationService.ViewGoBackSafe("Member Perks cancel"); },
            ExpireDate = loyaltySession.PointsExpirationDate,
            ExpirePoints = (uint)loyaltySession.PointsExpiring,
            Points = (uint)loyaltySession.PointsBalance,
            YearRentals = (uint)loyaltySession.LoyaltyTierCounter,
            TierName = loyaltySession.LoyaltyTierName
          });
        }
      }
    }

    public static void ShowUseMemberPoints()
    {
      var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();

      // Points can be used only with a valid loyalty sign-in and at least one title in the cart.
      if (IsLoyaltySignedIn && (rentalShoppingCartService?.CurrentRentalShoppingCart?.TitleItems?.Any() ?? false))
      {
        LogHelper.Instance.Log("Member Perks starting.");
        var loyaltySession = Session.Session.Instance?.PersonalizationSession?.LoyaltySession;
        if (null != loyaltySession)
        {
          var pointsMemberInfo = new PointsMemberInfo
          {
            Points = (uint)loyaltySession.PointsBalance,
            CancelAction = () => { OrchestrationService.ViewGoBackSafe("Member Points canceled"); },
            ContinueAction = () => { OrchestrationService.ViewGoBackSafe("Member Points redeemed"); }
          };

          // The estimate is requested first and the please-wait view is shown after it. The
          // callback then pops the please-wait view before showing the points view, or the
          // loyalty-down dialog on failure.
          MemberPointsViewController.GetRedemptionPoints(estimatePointsAccruedResult =>
          {
            if (estimatePointsAccruedResult != null)
            {
              var success = estimatePointsAccruedResult.Success;
              OrchestrationService.ViewGoBackSafe("Removed PleaseWaitView", success);
              if (success)
              {
                pointsMemberInfo.EstimateRedemptionPoints = estimatePointsAccruedResult;
                OrchestrationService.ViewShow(MemberPointsViewController.ViewName, pointsMemberInfo);
              }
              else
              {
                ShowLoyaltyIsDownDialog();
              }
            }
            else
            {
              // A null estimate only pops the please-wait view, with no message to the customer.
              OrchestrationService.ViewGoBackSafe("MemberPoints problem: fail to get EstimateRedemptionPoints", true);
            }
          });

          // The please-wait view covers the screen until the estimate callback above removes it.
          OrchestrationService.ViewShow(PleaseWaitController.ViewName, null);
        }
      }
    }
  }
}
