/*
 * Drives the kiosk start screen through static handlers. ConfigureStartView builds a
 * StartViewModel, wires its button events to the navigation methods, sets up the idle, burn-in,
 * ADA and campaign timers, fills the banner and carousel, and binds the model to the view found in
 * the default rendering scene. Later handlers find that model again through the view's DataContext
 * instead of holding a reference, so they get null when the current frame is not bound to a
 * StartViewModel. While the start view shows, a zero-touch card read runs: ZeroTouchCardRead
 * starts it, OnCardReadComplete restarts it or routes the card to login, pickup or a session
 * reset, and LeaveStartView cancels it unless the customer already engaged the reader. Static
 * flags and two ManualResetEvents coordinate that read across timer, device and UI threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DeviceService.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.CardDataReader;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Configuration;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
  /// <summary>
  /// Every member is static, so the class acts as one controller shared by all start-view
  /// instances, and calls arriving from timer, device and UI threads all touch the same static
  /// flags and events.
  /// </summary>
  public class StartViewController : BaseViewController
  {
    /// <summary>
    /// A 0/1 gate for ZeroTouchCardRead: Interlocked.CompareExchange lets exactly one caller move
    /// it from 0 to 1, and a caller that sees 1 returns without starting a second read. It is put
    /// back to 0 in that method's finally block.
    /// </summary>
    private static int _startingCardReadFlag;
    /// <summary>
    /// Set once the reader reports that the customer has begun using the card, via
    /// OnCardReadUserInteractionStarted. While true, LeaveStartView leaves the pending read running
    /// instead of cancelling it. ConfigureStartView and each new zero-touch read clear it.
    /// </summary>
    private static bool _cardReadUserInteractionStarted;
    /// <summary>
    /// Signaled when no zero-touch read is outstanding. ZeroTouchCardRead resets it after starting
    /// a read and OnCardReadComplete sets it, so LeaveStartView can wait for a cancelled read to
    /// end. Starting signaled means a wait with no read pending returns at once.
    /// </summary>
    private static readonly ManualResetEvent _cardReadComplete = new ManualResetEvent(true);
    /// <summary>
    /// Covers the gap between asking the track data service to start a read and its job-started
    /// callback: reset just before StartCardRead, set inside that callback. The next
    /// ZeroTouchCardRead waits on it for up to 3 seconds before stopping and restarting a read.
    /// </summary>
    private static readonly ManualResetEvent _startCardReadComplete = new ManualResetEvent(true);

    /// <summary>
    /// Entry point run when the start view is shown. Order matters: ConfigureButtonsAndText sets
    /// IsReturnOnlyMode before the burn-in timers, carousel and animation flags read it. The model
    /// is bound to DataContext only at the end. TurnAdaOn and TurnAdaOff still update
    /// ApplicationState and the ADA idle timer here. Their view-model changes go to whatever model
    /// the view holds at that moment.
    /// </summary>
    public static void ConfigureStartView()
    {
      // Clears any sort chosen during an earlier visit so browse starts unsorted unless a later
      // handler picks one.
      Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.NONE;

      var startViewUserControl = GetStartViewUserControl();
      // Without a bound control the whole model setup is skipped. The read-flag reset and the
      // zero-touch start at the end of the method still run.
      if (startViewUserControl is not null)
      {
        var viewModel = new StartViewModel();

        // ConfigureScreenSaver has to run before ConfigureBurnInTimers, whose idle callback checks
        // ScreenSaverModel.ImageModels to choose between the screen saver and the rotating
        // carousel.
        ConfigureScreenSaver(viewModel);
        // Sets IsReturnOnlyMode, which ConfigureBurnInTimers, ConfigureCarousel and the animation
        // flags further down all read.
        ConfigureButtonsAndText(viewModel, startViewUserControl);

        // The view model raises these events from its buttons. Each handler is a static method
        // here that looks the model up again through the view when it needs it.
        viewModel.OnToggleLanguage += ToggleLanguage;
        viewModel.OnToggleADAMode += ToggleAdaMode;
        viewModel.OnRentMoviesButtonClicked += GoToMovieBrowseView;
        viewModel.OnRentAndBuyMoviesButtonClicked += GoToRentAndBuyMoviesBrowseView;
        viewModel.OnPickupButtonClicked += GoToPickupReservationSwipeView;
        viewModel.OnReturnButtonClicked += GoToReturnProductView;
        viewModel.OnHelpButtonClicked += GoToHelpDocumentView;
        viewModel.OnBannerClicked += BannerClicked;
        viewModel.OnBuyMoviesButtonClicked += GoToForSaleMovieBrowseView;
        viewModel.OnSignInButtonClicked += ProcessSignInSignOutCommand;
        viewModel.OnSignInButtonTooltipClicked += SignInButtonTooltipClicked;

        ConfigureBurnInTimers(viewModel);

        ConfigureStartViewIdleTimer();
        ConfigureAdaIdleTimer();
        ConfigureBanner(viewModel);
        ConfigureTTS(viewModel);

        // ADA state is restored from IsABEOn on every entry. TurnAdaOn also starts the ADA idle
        // timer, and TurnAdaOff stops it.
        if (ApplicationState.IsABEOn)
        {
          TurnAdaOn();
        }
        else
        {
          TurnAdaOff();
        }

        // ConfigureCarousel replaces both carousel models, so the animation flags that follow have
        // to be set after it, as they are.
        ConfigureCarousel(viewModel);

        ConfigureLoadCampaignTimer();

        // Default presentation: the screen-saver layout with the rotating test carousel animating
        // and the classic carousel still. Return-only mode then turns both carousels off.
        viewModel.UseClassicStartView = false;
        viewModel.UseScreenSaverStartView = true;
        viewModel.CarouselModel.IsAnimationOn = false;
        viewModel.CarouselTestModel.IsAnimationOn = true;
        viewModel.UseTestStartView = false;
        viewModel.UseRentAndBuyTestStartView = false;

        if (viewModel.IsReturnOnlyMode)
        {
          viewModel.CarouselModel.IsAnimationOn = false;
          viewModel.CarouselTestModel.IsAnimationOn = false;
        }

        // The screen saver starts idle. Only the burn-in idle callback switches UseTestScreenSaver
        // on.
        viewModel.UseTestScreenSaver = false;
        viewModel.ScreenSaverModel.IsAnimationOn = false;

        // Binding the model is what lets later lookups through GetStartViewModelFromView find it.
        // InvalidateRequerySuggested makes WPF re-check CanExecute on commands bound to the new
        // context.
        startViewUserControl.DataContext = viewModel;
        CommandManager.InvalidateRequerySuggested();

        // AdImpression is set by ConfigureBanner only when an ad was chosen; otherwise these calls
        // do nothing. Ads implementing IVistarAd are recorded as soon as they start. Other
        // impressions are recorded when the banner is rebuilt or the view is left.
        viewModel?.AdImpression?.Start();

        if (viewModel?.AdImpression?.Ad is IVistarAd)
        {
          RecordAdImpression(viewModel?.AdImpression);
        }

        // Coming back to the start view in the middle of a rental session keeps the session idle
        // timer counting.
        if (OrchestrationService.IsRentalSessionActive())
        {
          OrchestrationService.ResumeIdleTimer("idle_timer");
        }
      }

      // Cleared on each entry so an interaction from an earlier read cannot stop LeaveStartView
      // from cancelling the next read.
      _cardReadUserInteractionStarted = false;

      // Zero-touch reading starts only when enabled. The == true test treats a null configuration
      // instance as disabled.
      if (Configuration.Configuration.Instance?.ZeroTouchEnabled == true)
      {
        ZeroTouchCardRead();
      }
    }

    /// <summary>
    /// Called when a card reader connects. The view, session and add-product checks inside
    /// ZeroTouchCardRead decide whether a read actually starts.
    /// </summary>
    public static void OnCardReaderConnected()
    {
      if (Configuration.Configuration.Instance?.ZeroTouchEnabled == true)
      {
        ZeroTouchCardRead();
      }
    }

    /// <summary>
    /// True only when contactless is on, PerksPassEnabled and ZeroTouchVasEnabled are both set, a
    /// device service helper is registered, and that helper reports VAS support. Any one of these
    /// failing gives false. It is read once per zero-touch read to pick the VasMode.
    /// </summary>
    private static bool VasEnabled
    {
      get
      {
        var deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
        var contactlessEnabled = Configuration.Configuration.Instance.KioskSession.DeviceService.ContactlessEnabled;

        if (contactlessEnabled &&
            Configuration.Configuration.Instance.PerksPassEnabled &&
            Configuration.Configuration.Instance.ZeroTouchVasEnabled)
        {
          if (deviceServiceClientHelper is null)
          {
            return false;
          }
          return deviceServiceClientHelper.SupportsVas;
        }
        return false;
      }
    }

    /// <summary>
    /// Starts or restarts the passive read that lets a customer tap or insert a card on the start
    /// screen without pressing a button. It only logs and returns when the start view is not on
    /// top, when the session already had an interaction that starts a timed session, or when the
    /// session is in the add-product flow. Without a track data service it arms a retry timer
    /// instead. Outcomes arrive at OnCardReadComplete and OnCardReadUserInteractionStarted.
    /// </summary>
    private static void ZeroTouchCardRead()
    {

      var currentView = OrchestrationService.PeekView();

      if (currentView != "start_view")
      {
        Log($"ZeroTouch Skipped - Current View is Not Start View: {currentView}");
        return;
      }

      if (Session.Session.Instance?.HasReceivedUserInteractionThatStartsTimedSession == true)
      {
        Log($"ZeroTouch Skipped - Current session already has user interaction {Session.Session.Instance?.SessionStartTriggerAction}");
        return;
      }

      if (Session.Session.Instance?.IsInAddProductFlow == true)
      {
        Log("ZeroTouch Skipped - User is in add product flow");
        return;
      }
      var trackDataService = ServiceLocator.Instance.GetService<ITrackDataService>();

      if (trackDataService is object)
      {
        try
        {
          // A reader is present, so any retry timer left from an earlier disconnected attempt is
          // stopped.
          StopZeroTouchDisconnectedCardReaderTimer();


          //synchronizes two threads starting the read
          if (Interlocked.CompareExchange(ref _startingCardReadFlag, 1, 0) == 1)
          {
            // Losing caller: another thread holds the gate. Because this return is inside the try,
            // the finally block still runs for it, clearing the flag and queueing a text refresh.
            LogHelper.Instance.Log("StartViewController card read is already being started - exiting in method");
            return;
          }

          // Waits up to 3 seconds for the previous read's start callback. Setup continues whether
          // the wait is signaled or times out.
          _startCardReadComplete.WaitOne(3000);

          // A new read begins with no customer interaction recorded.
          _cardReadUserInteractionStarted = false;

          // Any pending read is stopped first, with reason ZeroTouchReset, so only one read is
          // outstanding. LeaveStartView uses the reason Suspending instead.
          trackDataService.StopCardRead(CancelReason.ZeroTouchReset);

          var configuration = ServiceLocator.Instance.GetService<IConfiguration>();

          // The read accepts EMV alone, or EMV plus contactless when UseContactless holds. A
          // ClassicTrackDataService reader is limited to MagStripe, which replaces either choice.
          var inputType = (UseContactless ? DeviceInputType.Contactless | DeviceInputType.EMV : DeviceInputType.EMV);

          if (trackDataService is Brarito.KioskEngine.Environment.CardDataReader.ClassicTrackDataService)
          {
            inputType = DeviceInputType.MagStripe;
          }

          // Each attempt is kept in the session with its mode and start time. The job-started
          // callback fills in its request id, which OnCardReadUserInteractionStarted later uses to
          // find it.
          var cardReadAttempt = new CardReadAttempt() { DeviceInputType = inputType, StartDateTime = DateTime.Now };

          Session.Session.Instance.CardReadAttemptCollection.Add(cardReadAttempt);

          DeviceService.ComponentModel.Requests.VasMode vasMode = DeviceService.ComponentModel.Requests.VasMode.VasNotRequired;

          // Wallet-pass (VAS) reading is requested only for a contactless read by a customer who
          // is not logged in. A logged-in customer, or an EMV-only or MagStripe read, keeps
          // VasNotRequired.
          if (VasEnabled && inputType.HasFlag(DeviceInputType.Contactless) && Session.Session.Instance?.PersonalizationSession?.IsLoggedIn != true)
          {
            vasMode = DeviceService.ComponentModel.Requests.VasMode.VasRequiredButCannotBeChecked;
          }

          // Timeout falls back to 600000 when the configuration lookup yields no value. SessionId
          // falls back to Guid.Empty when no shopping cart service is available.
          var info = new CardReadRequestInfo
          {
            Timeout = configuration?.ZeroTouchReadTimeout ?? 600000,
            IsZeroTouchRead = true,
            InputType = inputType,
            VasMode = vasMode,
            SessionId = RentalShoppingCartService?.CurrentRentalShoppingCart.ShoppingSessionId ?? default(Guid)
          };
          // The event is reset before StartCardRead so the callback's Set is not undone by a later
          // reset.
          _startCardReadComplete.Reset();
          // Three callbacks are registered. The job-started lambda records the request id and
          // signals _startCardReadComplete. OnCardReadUserInteractionStarted marks that the
          // customer engaged. OnCardReadComplete handles the outcome and may call this method
          // again.
          trackDataService.StartCardRead(info, (DeviceService.ComponentModel.Commands.IReadCardJob readCardJob) =>
          {
            Core.LogHelper.Instance.Log($"Card read Starting - RequestId: {readCardJob.RequestId}");
            cardReadAttempt.CardReadJobCommandRequestId = readCardJob.RequestId;
            _startCardReadComplete.Set();
          }, OnCardReadUserInteractionStarted, OnCardReadComplete);
          // Marks a read as outstanding for LeaveStartView's wait; OnCardReadComplete sets the
          // event again.
          _cardReadComplete.Reset();
        }
        catch (Exception ex)
        {
          // Failures are logged and swallowed. No retry is scheduled from here, so zero touch
          // stays stopped until another caller (view entry, reader connect or the retry timer)
          // runs this method.
          LogHelper.Instance.LogException("Exception occurred in ZeroTouchCardRead!", ex);
        }
        finally
        {
          //We are done setting up a Card Read
          _startingCardReadFlag = 0;
          // Refreshes the culture-dependent button text on the view service's UI task scheduler,
          // since this method can run on timer or device threads and WPF objects belong to the UI
          // thread.
          Task.Factory.StartNew(() =>
          {
            var startViewModel = GetStartViewModelFromView();
            var startViewUserControl = GetStartViewUserControl();
            if (startViewModel != null && startViewUserControl != null)
            {
              SetCultureSpecificText(startViewModel, startViewUserControl);
            }
          }, CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler);
        }
        return;
      }
      // No track data service yet: a named timer calls this method again, and the first entry that
      // finds a service stops it.
      Core.LogHelper.Instance.Log("TrackDataService not Connected - Creating ZeroTouchDisconnectedCardReaderTimer");
      CreateAndStartZeroTouchDisconnectedCardReaderTimer();
    }


    /// <summary>
    /// Reuses a timer that already has this name, so repeated failures do not create more timers.
    /// The callback re-runs ZeroTouchCardRead, which stops this timer once a reader is found.
    /// </summary>
    private static void CreateAndStartZeroTouchDisconnectedCardReaderTimer()
    {
      var timer = TimerService.GetTimer(Constants.ZeroTouchDisconnectedCardReaderTimerName);
      if (timer == null)
      {
        timer = TimerService.CreateTimer(Constants.ZeroTouchDisconnectedCardReaderTimerName, null, 15000,
          //Delegate due to inference in a var.
          (object state) =>
          {
            ZeroTouchCardRead();
          }
        );
      }
      timer?.Start();
    }

    /// <summary>
    /// Stopped by name through the orchestration service. It is called when a reader is found and
    /// when the start view is left.
    /// </summary>
    private static void StopZeroTouchDisconnectedCardReaderTimer()
    {
      OrchestrationService.StopTimer(Constants.ZeroTouchDisconnectedCardReaderTimerName);
    }

    /// <summary>
    /// Receives every zero-touch read outcome. No track data, a Timeout status, or an Error status
    /// whose descriptions include TimeOut or READERDISCONNECT (compared case-insensitively)
    /// restarts reading. A UserCancel status ends quietly. Anything else is treated as a card and
    /// starts a zero-touch rental session. Example: status Error with one error described "timeout"
    /// matches the first comparison and triggers a new read.
    /// </summary>
    private static void OnCardReadComplete(CardReadRequestInfo request, CardReadCompleteDetails readDetails)
    {
      Log($"StartViewController.OnCardReadComplete - RequestId {readDetails?.RequestId}");
      // Notify the application that the card read is complete.
      _cardReadComplete.Set();

      var trackData = readDetails?.TrackData;

      // Restart zero touch if there is no track data, the read timed out,
      // or it failed with a TimeOut or ReaderDisconnect error
      if (trackData is null ||
          trackData.ReadStatus == DeviceService.ComponentModel.ResponseStatus.Timeout ||
          (trackData.ReadStatus == DeviceService.ComponentModel.ResponseStatus.Error &&
          (trackData.Errors.Any(x => string.Compare(x.Description, "TimeOut", true) == 0) ||
          trackData.Errors.Any(x => string.Compare(x.Description, "READERDISCONNECT", true) == 0))))
      {
        Log($"OnCardReadComplete Start New Read - TrackData.ReadStatus: {trackData?.ReadStatus}");
        ZeroTouchCardRead();
        return;
      }

      if (trackData?.ReadStatus == DeviceService.ComponentModel.ResponseStatus.UserCancel)
      {
        Log("ZeroTouch Card Read Was Cancelled");
        return;
      }

      // The track data and zero-touch flag are stored on the session before the interaction
      // starts. The IsZeroTouch analytics property reads the flag just set.
      Session.Session.Instance.TrackData = trackData;
      Session.Session.Instance.IsInZeroTouchMode = true;

      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ZeroTouch), AnalyticsSessionType.Rental);

      AnalyticsService?.AddSessionProperty("IsZeroTouch", Session.Session.Instance.IsInZeroTouchMode);

      // CardFunctions picks between its continue and error callbacks. CardRemoved defaults to
      // false when the details are null.
      CardFunctions.CardReadComplete(SwipeViewType.ZeroTouch, trackData, readDetails?.CardRemoved ?? false, readDetails?.RequestId, () =>
      {
        Core.LogHelper.Instance.Log("CONTINUE");
        OnContinueCardReadComplete(trackData);
      },
          () =>
          {
            Core.LogHelper.Instance.Log("ERROR");
            OnErrorCardReadComplete(trackData);
          }


      );
    }

    /// <summary>
    /// Continue action after a VAS login: it calls Show on the view service once the thanks view
    /// runs its continue step.
    /// </summary>
    private static void ContinueAfterLogin()
    {
      Log("After Login Continue");
      ServiceLocator.Instance.GetService<IViewService>().Show();
    }

    /// <summary>
    /// Decides where a successfully read zero-touch card leads, testing in a fixed order: the
    /// Google two-tap workaround, a VAS pass login, a mobile payment without a pass, then pending
    /// pickup reservations. The first match queues its work on the UI task scheduler and returns.
    /// With no match, the session is closed and a new rental session is started.
    /// </summary>
    private static void OnContinueCardReadComplete(ITrackData trackData)
    {
      Core.LogHelper.Instance.Log("StartViewController.OnContinueCardReadComplete BEGIN");

      var configuration = ServiceLocator.Instance.GetService<IConfiguration>();
      IList<IReservation> reservations = null;

      // Reservations are looked up only when zero-touch pickup is enabled; otherwise the
      // reservation branch further down cannot match.
      if (configuration?.ZeroTouchPickupEnabled == true)
        reservations = ReservationFunctions.GetAccountReservations(false);

      // Applies when the two-tap setting is on and WalletTypeIsGoogleAndHasPayAndHasVas holds. The
      // popup's timeout and continue actions do the same thing: go back, leave zero-touch mode,
      // push browse_view and start the mobile sign-in swipe flow.
      if (configuration.ZeroTouchGoogleTwoTap && trackData.WalletTypeIsGoogleAndHasPayAndHasVas())
      {
        Task.Factory.StartNew(
          () => MessagePopupViewController.ShowMessagePopupViewGoogleWorkaroundError(() =>
          {
            OrchestrationService.ViewGoBackSafe("ShowMessagePopupViewGoogleWorkaroundError time out action");
            Session.Session.Instance.IsInZeroTouchMode = false;
            PrepareToLeaveStartView();
            ServiceLocator.Instance.GetService<IViewService>()?.Push("browse_view", BrowseFunctions.GetBrowseViewparameters());
            SignInViewController.MobileSignInZeroTouchSwipeAction();
            ; },
     () =>
     {
       OrchestrationService.ViewGoBackSafe("ShowMessagePopupViewGoogleWorkaroundError continue action");
       Session.Session.Instance.IsInZeroTouchMode = false;
       PrepareToLeaveStartView();
       ServiceLocator.Instance.GetService<IViewService>()?.Push("browse_view", BrowseFunctions.GetBrowseViewparameters());
       SignInViewController.MobileSignInZeroTouchSwipeAction();
       ; }),
        CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler);

        //give DS back a 5 (Read processed, card needs reentry)
        ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>()?.ReportAuthorizeResult(true);
        return;
      }

      // A pass identifier was read, so the customer is logged in with it directly. browse_view is
      // pushed underneath, and AfterLoginAction's thanks screen leads there.
      if (trackData.HasVas && !string.IsNullOrEmpty(trackData.VasIdentifier))
      {
        Task.Factory.StartNew(() =>
        {
          Session.Session.Instance.IsInZeroTouchMode = false;
          PrepareToLeaveStartView();
          ServiceLocator.Instance.GetService<IViewService>()?.Push("browse_view", BrowseFunctions.GetBrowseViewparameters());
          PersonalizationFunctions.StartLoginProcess(vasIdentifier: trackData.VasIdentifier, walletType: trackData.WalletType, afterLoginAction: (LoginType loginType, ILoginResult loginResult) => AfterLoginAction(loginResult, ContinueAfterLogin));
        },
        CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler);

        //give DS back a 5 (Read processed, card needs reentry)
        ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>()?.ReportAuthorizeResult(true);
        return;
      }

      // A phone paid but presented no pass. Either popup action ends in OnErrorCardReadComplete,
      // which closes the session.
      if (trackData.CardSourceTypeIsMobileAndHasPayAndNotVas())
      {
        Task.Factory.StartNew(
          () => MessagePopupViewController.ShowMessagePopupViewMobilePaymentCardNoPassFoundError(() =>
          {
            OrchestrationService.ViewGoBackSafe("ShowMessagePopupViewMobilePaymentCardNoPassFoundError time out action");
            OnErrorCardReadComplete(trackData);
          },
     () =>
     {
       OrchestrationService.ViewGoBackSafe("ShowMessagePopupViewMobilePaymentCardNoPassFoundError continue action");
       OnErrorCardReadComplete(trackData);
     }),
     CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler);
        return;
      }

      // The customer has reservations, so the session is marked as a reservation flow and the
      // zero-touch reservation continuation takes over.
      if (reservations is not null && reservations.Any())
      {
        AnalyticsService?.AddSessionProperty("SessionType", AnalyticsConstants.SessionType.Reserve.ToString());

        Task.Factory.StartNew(() =>
        {
          PrepareToLeaveStartView();
          Session.Session.Instance.IsInReservationFlow = true;
          ReservationFunctions.InvokeZeroTouchContinueReservation();
        },
          CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler);

        return;
      }
      Core.LogHelper.Instance.Log("No ZeroTouch Modes Qualify, Closing Session.");
      // Reached when the card qualifies for no mode. The reason string passed to the close
      // identifies this path.
      ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("ZeroTouchReturnNotEnabled", true);
    }

    /// <summary>
    /// Error path taken from CardFunctions and from the mobile-payment popup. It ends the session
    /// with reason ZeroTouchCardReadError.
    /// </summary>
    private static void OnErrorCardReadComplete(ITrackData trackData)
    {
      Core.LogHelper.Instance.Log("StartViewController.OnErrorCardReadComplete BEGIN");
      ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("ZeroTouchCardReadError", true);
    }
    /// <summary>
    /// Login outcome handler for the VAS path. On success it shows sign_in_thanks_view for 3
    /// seconds, then runs continueAction and unwinds to browse_view. If the customer is still
    /// signed in, it also stops the session idle timer and may show recommendations. A null or
    /// failed result shows the PerksPass login error instead.
    /// </summary>
    private static void AfterLoginAction(ILoginResult loginResult, Action continueAction)
    {
      if (loginResult is object && loginResult.Success)
      {
        OrchestrationService.ViewShow("sign_in_thanks_view",
          new SignInThanksViewParameters()
          {
            DelaySeconds = 3,
            EmailAddress = loginResult.PersonalizationSession.LoginEmailAddress,
            PopOnlyOnViewGoBack = true,
            ContinueAction = () =>
            {
              continueAction?.Invoke();
              OrchestrationService.UnwindToSafe("browse_view", false, "Login process finished - pop signin view");
              if (PersonalizationFunctions.IsSignedIn == true)
              {
                OrchestrationService.StopIdleTimer("idle_timer");
                PersonalizationFunctions.ShowRecommendedTitlesIfNeeded(loginResult);
              }
            }
          });
      }
      else
      {
        PersonalizationFunctions.ShowPerksPassLoginError(loginResult);
      }
    }

    /// <summary>
    /// Called by the reader when the customer starts using it. If the attempt cannot be found, or a
    /// cancel was already attempted on it, the flag stays unchanged and LeaveStartView still
    /// cancels that read.
    /// </summary>
    private static void OnCardReadUserInteractionStarted(Guid cardReadJobCommandRequestId)
    {
      LogHelper.Instance.Log("Zero touch card read started.");
      var cardReadAttempt = Session.Session.Instance?.CardReadAttemptCollection.GetByCardReadJobCommandRequestId(cardReadJobCommandRequestId);
      if (cardReadAttempt is not null && !cardReadAttempt.AttemptedCancel)
      {
        _cardReadUserInteractionStarted = true;
      }
    }

    /// <summary>
    /// Reads DataContext through the control's Dispatcher, so it works from any thread.
    /// GetStartViewModelFromView reads it directly and needs the UI thread.
    /// </summary>
    private static StartViewModel GetStartViewModel()
    {
      var startViewUserControl = GetStartViewUserControl();
      if (startViewUserControl != null)
      {
        return startViewUserControl.Dispatcher.Invoke(() => startViewUserControl.DataContext) as StartViewModel;
      }
      return null;
    }

    /// <summary>
    /// The speech hook is set only when a TTS service exists and is enabled. The model lookup is
    /// passed as a delegate, so it is resolved each time speech is requested.
    /// </summary>
    private static void ConfigureTTS(StartViewModel viewModel)
    {
      var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      if (ttsService is object && ttsService.TTSEnabled)
      {
        viewModel.OnGetSpeechControl = () =>
        {
          return StartViewTextToSpeech.GetSpeechControl(GetStartViewModel);
        };
      }
    }
    /// <summary>
    /// Finds the WPF element for the current view frame in the Default scene, or returns null when
    /// that scene does not exist. The lookup uses the current frame's id, so callers get the start
    /// view's control only while its frame is current.
    /// </summary>
    private static FrameworkElement GetStartViewUserControl()
    {
      var currentViewFrame = ServiceLocator.Instance.GetService<IViewService>()?.PeekViewFrame();
      var defaultScene = ServiceLocator.Instance.GetService<IRenderingService>().GetScene("Default");
      if (defaultScene is null)
      {
        return null;
      }
      return defaultScene.GetWPFGridChild(currentViewFrame?.Id);
    }

    /// <summary>
    /// Null arguments are filled in from the current view, which is how ReloadCarousel calls it
    /// without a control. It sets return-only mode, localized text, button visibility and layout,
    /// buy-movies state, the ADA checkmark, sign-in visibility and the theme. Nothing happens when
    /// the model or the control still cannot be found.
    /// </summary>
    private static void ConfigureButtonsAndText(StartViewModel startViewModel, FrameworkElement startViewUserControl)
    {
      if (startViewModel is null)
      {
        startViewModel = GetStartViewModelFromView();
      }
      if (startViewUserControl is null)
      {
        startViewUserControl = GetStartViewUserControl();
      }
      if (startViewModel is not null && startViewUserControl is not null)
      {
        var dataService = ServiceLocator.Instance.GetService<IDataService>();
        var returnClosingDate = dataService.GetStore().ReturnOnlyModeDate;
        // Return-only mode applies once the store's ReturnOnlyModeDate is in the past; no date
        // means normal mode. Example: a date of yesterday turns it on, and a date of tomorrow does
        // not.
        var isReturnOnlyMode = returnClosingDate.HasValue && returnClosingDate.Value < DateTime.Now;
        startViewModel.IsReturnOnlyMode = isReturnOnlyMode;
        SetCultureSpecificText(startViewModel, startViewUserControl);
        var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
        // Selling needs both permission to sell used movies and a purchase price above 0.00.
        var sellable = storeManager.CanSellUsedMovies && storeManager.PurchasePrice > 0.00M;
        // This layout switch is fixed at false, so the rent-only text is visible and the
        // rent-and-buy text stays collapsed.
        var useRentAndBuyTestStartViewLayout = false;
        startViewModel.RentMoviesGamesTextVisibility = useRentAndBuyTestStartViewLayout ? Visibility.Collapsed : Visibility.Visible;
        startViewModel.RentAndBuyMoviesGamesTextVisibility = useRentAndBuyTestStartViewLayout ? Visibility.Visible : Visibility.Collapsed;
        // The buy button needs sellable and not return-only, and its visibility drives the layout
        // lines that follow. When it is hidden, the secondary buttons sit in column 1 with a right
        // margin of 115. When it is shown, they move to column 2 with a margin of 15.
        startViewModel.BuyMoviesOrGamesButtonVisibility = sellable && !isReturnOnlyMode && !useRentAndBuyTestStartViewLayout ? Visibility.Visible : Visibility.Collapsed;
        startViewModel.RentAndBuyMoviesButtonTextVisibility = startViewModel.BuyMoviesOrGamesButtonVisibility != Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        startViewModel.SecondaryButtonsColumn = startViewModel.BuyMoviesOrGamesButtonVisibility != Visibility.Visible ? 1 : 2;
        startViewModel.SecondaryButtonsMargin = startViewModel.BuyMoviesOrGamesButtonVisibility != Visibility.Visible ? new Thickness(0.0, 0.0, 115.0, 0.0) : new Thickness(0.0, 0.0, 15.0, 0.0);
        startViewModel.KioskClosingMessageVisibility = isReturnOnlyMode ? Visibility.Visible : Visibility.Collapsed;
        List<IKioskProduct> products = null;
        // Buy-movies is enabled only when the for-sale query returns no errors and at least one
        // product has the Movie family. Each returned product is cast to ITitleProduct for that
        // test.
        var productErrors = dataService?.GetProducts(filter: BrowseViewFilter.AvailableForSale, browseSort: BrowseSort.BrowseOffering, titleFamily: TitleFamily.None, products: out products);
        var hasAnyMovieToSell = !productErrors.Any() && products.Any(x => ((ITitleProduct)x).TitleFamily == TitleFamily.Movie);
        startViewModel.BuyMoviesEnabled = hasAnyMovieToSell;
        // Sets the macro Start:BuyMoviesOrGames to the fixed value Movies.
        ServiceLocator.Instance.GetService<IMacroService>()["Start:BuyMoviesOrGames"] = "Movies";
        //Handicap logic
        startViewModel.AdaButtonCheckmarkVisibility = ApplicationState.IsADAAccessible ? Visibility.Visible : Visibility.Collapsed;

        SetSignInButtonVisibility(startViewModel);

        if (IsDarkMode)
        {
          SetDarkMode(startViewModel, startViewUserControl);
        }
        else
        {
          SetLightMode(startViewModel, startViewUserControl);
        }
      }
    }

    /// <summary>
    /// Sign-in needs early ID enabled and the kiosk not in return-only mode. Because the local
    /// adaEnabled is fixed at false, the main button's visibility equals earlyIdVisibility and the
    /// ADA sign-in button stays collapsed. The tooltip shows only while nobody is signed in.
    /// </summary>
    private static void SetSignInButtonVisibility(StartViewModel startViewModel)
    {
      var personalizationService = ServiceLocator.Instance.GetService<IPersonalizationService>();

      // A missing personalization service counts as early ID disabled.
      var earlyIdVisibility = !startViewModel.IsReturnOnlyMode && (personalizationService?.IsEarlyIdEnabled ?? false);

      var adaEnabled = false;

      var mainSignInButtonEnabled = earlyIdVisibility && (!ApplicationState.IsADAAccessible || !adaEnabled);

      startViewModel.SignInVisibility = mainSignInButtonEnabled ? Visibility.Visible : Visibility.Collapsed;
      startViewModel.SignInButtonTooltipVisibility = mainSignInButtonEnabled && !PersonalizationFunctions.IsSignedIn ? Visibility.Visible : Visibility.Collapsed;
      startViewModel.AdaSignInVisibility = earlyIdVisibility && ApplicationState.IsADAAccessible && adaEnabled ? Visibility.Visible : Visibility.Collapsed;

      startViewModel.SignInButtonEnabled = earlyIdVisibility;
    }

    /// <summary>
    /// Dark mode applies within a daily window read from configuration, defaulting to 19:00 start
    /// and 07:00 end when a value fails to parse. If the start is before the end, the window is
    /// inclusive at both ends: with 08:00–18:00, 12:00 is dark. Otherwise the window wraps
    /// midnight: with 19:00–07:00, 22:00 and 06:00 are dark and 12:00 is light. Equal start and end
    /// pass the wrapped test at every time of day.
    /// </summary>
    private static bool IsDarkMode
    {
      get
      {
        if (Configuration.Configuration.Instance.StartViewDarkModeEnabled)
        {
          if (!TimeSpan.TryParse(Configuration.Configuration.Instance.StartViewDarkModeStartTime, out var startTime))
            startTime = new TimeSpan(19, 0, 0);

          if (!TimeSpan.TryParse(Configuration.Configuration.Instance.StartViewDarkModeEndTime, out var endTime))
            endTime = new TimeSpan(07, 0, 0);

          var now = DateTime.Now.TimeOfDay;

          if (startTime < endTime)
          {
            return now >= startTime && now <= endTime;
          }
          return now >= startTime || now <= endTime;
        }
        return false;
      }
    }

    /// <summary>
    /// Sets the same properties as SetDarkMode, but with white backgrounds and the light_ button
    /// styles, so either call fully replaces the other's theme. Styles are fetched by key through
    /// WPFFunctions.GetStyle.
    /// </summary>
    private static void SetLightMode(StartViewModel startViewModel, FrameworkElement startViewUserControl)
    {
      startViewModel.NonBurnInBackgroundBrush = Brushes.White;
      startViewModel.AdaTurnedOnLabelBackgroundBrush = Brushes.White;
      startViewModel.AdaTurnedOnLabelForegroundBrush = new SolidColorBrush(Color.FromRgb(0x48, 0x1B, 0x54));
      startViewModel.HandicapButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "white_warmpurple_border_button_style");
      startViewModel.HandicapButtonIconOffForegroundBrush = new SolidColorBrush(Color.FromRgb(0x79, 0x2D, 0x8D));
      startViewModel.HandicapButtonIconOnForegroundBrush = new SolidColorBrush(Color.FromRgb(0x79, 0x2D, 0x8D));
      startViewModel.EllipseFillBrush = new SolidColorBrush(Color.FromRgb(0x79, 0x2D, 0x8D));
      startViewModel.TextBlockForegroundBrush = Brushes.White;
      startViewModel.EspanolButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "white_warmpurple_border_button_style");
      startViewModel.HelpButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "white_warmpurple_border_button_style");
      startViewModel.KioskClosingMessageForeground = new SolidColorBrush(Color.FromRgb(0x48, 0x1B, 0x54));
      startViewModel.MainGridBackground = Brushes.White;
      startViewModel.ExtraLargePrimaryButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_light_extra_large_primary_style");
      startViewModel.AllMoviesButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Movie Icon white.png";
      startViewModel.ExtraLargeSecondaryButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_light_extra_large_secondary_style");
      startViewModel.AdaButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_light_medium_secondary_style");
      startViewModel.AdaButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Handicapped Icon purple.png";
      startViewModel.MediumSecondaryButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_light_medium_secondary_style");
      startViewModel.PressToStartButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Hand white.png";
    }

    /// <summary>
    /// Dark counterpart of SetLightMode, using black backgrounds, white foregrounds, the dark_
    /// button styles and the other icon images.
    /// </summary>
    private static void SetDarkMode(StartViewModel startViewModel, FrameworkElement startViewUserControl)
    {
      startViewModel.NonBurnInBackgroundBrush = Brushes.Black;
      startViewModel.AdaTurnedOnLabelBackgroundBrush = Brushes.Black;
      startViewModel.AdaTurnedOnLabelForegroundBrush = Brushes.White;
      startViewModel.HandicapButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "black_with_white_border_button_style");
      startViewModel.HandicapButtonIconOffForegroundBrush = Brushes.White;
      startViewModel.HandicapButtonIconOnForegroundBrush = Brushes.White;
      startViewModel.EllipseFillBrush = Brushes.White;
      startViewModel.TextBlockForegroundBrush = Brushes.Black;
      startViewModel.EspanolButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "black_with_white_border_button_style");
      startViewModel.HelpButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "black_with_white_border_button_style");
      startViewModel.KioskClosingMessageForeground = Brushes.White;
      startViewModel.MainGridBackground = Brushes.Black;
      startViewModel.ExtraLargePrimaryButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_dark_extra_large_primary_style");
      startViewModel.AllMoviesButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Movie Icon purple.png";
      startViewModel.ExtraLargeSecondaryButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_dark_extra_large_secondary_style");
      startViewModel.AdaButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_dark_medium_secondary_style");
      startViewModel.AdaButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Handicapped Icon white.png";
      startViewModel.MediumSecondaryButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_dark_medium_secondary_style");
      startViewModel.PressToStartButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Hand purple.png";
    }

    /// <summary>
    /// Builds the marketing screen saver. Its start button returns to the start view and its images
    /// come from the campaign. Leaving the last image passes this view model on, so its age can
    /// decide between a reset and a plain exit.
    /// </summary>
    private static void ConfigureScreenSaver(StartViewModel startViewModel)
    {
      var model = new MarketingScreenSaverModel
      {
        StartButtonText = Resources.screen_saver_start_button_text,
        BrowseCommand = DynamicRouting.RegisterRoutedCommand<PerksPopupInfo>(new DynamicRoutedCommand(), _ => { GoToStartViewFromScreenSaver(); }),
        ImageModels = ConfigureScreenSaverImages(),
        OnLeaveLastImage = () => { GoToStartViewFromScreenSaverLastImage(startViewModel); },
        GridHeight = 576
      };
      startViewModel.ScreenSaverModel = model;
    }

    /// <summary>
    /// Turns the campaign's start asset controls into screen-saver slides, one rule per target
    /// type. Targets or filters without a case, and values that do not parse, produce no slide. No
    /// campaign gives an empty list.
    /// </summary>
    private static ObservableCollection<ClickableImageModel> ConfigureScreenSaverImages()
    {
      var imageList = new ObservableCollection<ClickableImageModel>();
      var startAssetControls = StartAssetControls;

      if (startAssetControls is null)
        return imageList;

      // hasInventory is true when IncludeIfNoInventory is false or null, and false when it is
      // true. When it is true, title and filter slides are kept only if matching stock exists.
      startAssetControls.ForEach((startAssetControl) =>
      {
        //first check if show control image if has availability and when not do not show
        var hasInventory = !startAssetControl.IncludeIfNoInventory ?? true;
        switch (startAssetControl.Target)
        {
          // Plain image slide with no click action.
          case Model.KioskClientService.Campaign.AssetTarget.None:
            imageList.Add(
                 new ClickableImageModel()
                 {
                   ImageUrl = startAssetControl.Asset?.FullPath,
                   ClickAction = null,
                   DisplayDuration = startAssetControl.DisplayDuration,
                 });
            break;
          // Title slides target a product group id parsed from TargetValue. When stock is
          // required, the slide appears only if the id parses and the rollup product is rentable
          // and in stock. Otherwise the slide is always shown, with a click action only when the
          // id parses.
          case Model.KioskClientService.Campaign.AssetTarget.Title:
            if (hasInventory)
            {
              if (long.TryParse(startAssetControl.TargetValue, out var productGroupId))
              {
                IKioskProduct kioskProduct = null;
                ServiceLocator.Instance.GetService<IDataService>()?.GetTitleRollupProduct(productGroupId: productGroupId, kioskProduct: out kioskProduct);
                if ((kioskProduct as ITitleRollupProduct)?.IsRentableAndInStock ?? false)
                  imageList.Add(
                          new ClickableImageModel()
                          {
                            ImageUrl = startAssetControl.Asset?.FullPath,
                            ClickAction = () => { GoToTitleDetailsViewFromScreenSaver(productGroupId); },
                            DisplayDuration = startAssetControl.DisplayDuration,
                          });
              }
            }
            else
            {
              imageList.Add(
                new ClickableImageModel()
                {
                  ImageUrl = startAssetControl.Asset?.FullPath,
                  ClickAction = long.TryParse(startAssetControl.TargetValue, out var productGroupId) ? new Action(() => { GoToTitleDetailsViewFromScreenSaver(productGroupId); }) : null,
                  DisplayDuration = startAssetControl.DisplayDuration,
                });
            }
            break;
          // Promotion slides need a validation result with a non-empty code, which is handed on
          // when the slide is clicked.
          case Model.KioskClientService.Campaign.AssetTarget.Promotion:
            if (startAssetControl.Validation is object && !string.IsNullOrEmpty(startAssetControl.Validation.Code))
            {
              imageList.Add(
                          new ClickableImageModel()
                          {
                            ImageUrl = startAssetControl.Asset?.FullPath,
                            ClickAction = () => { GoToBrowseViewPromotionFromScreenSaver(startAssetControl.Validation); },
                            DisplayDuration = startAssetControl.DisplayDuration,
                          });
            }
            break;
          // A filter slide appears when its flag ends up true. MostPopular is always true. InStock
          // needs used-movie sales allowed. New needs the deals, sweepstakes and 99-cent browse
          // buttons all turned off. Value needs the deals button on. When stock is required,
          // InStock, New and Value also need at least one movie under their browse filter.
          case Model.KioskClientService.Campaign.AssetTarget.BrowseFilter:
            if (Enum.TryParse(startAssetControl.TargetValue, out Model.KioskClientService.Campaign.BrowseFilter browseFilter))
            {
              var newReleaseBrowseFilter = false;
              var availableReleaseBrowseFilter = false;
              var recentlyWatchedBrowseFilter = false;
              var dealsBrowseFilter = false;
              switch (browseFilter)
              {
                case Model.KioskClientService.Campaign.BrowseFilter.MostPopular:
                  newReleaseBrowseFilter = true;
                  break;
                case Model.KioskClientService.Campaign.BrowseFilter.InStock:
                  availableReleaseBrowseFilter = OrchestrationService.GetCanSellUsedMovies();
                  if (availableReleaseBrowseFilter && hasInventory)
                  {
                    availableReleaseBrowseFilter = HasBrowseViewFilterProducts(BrowseViewFilter.AvailableForSale, BrowseSort.Alphabetical);
                  }
                  break;
                case Model.KioskClientService.Campaign.BrowseFilter.New:
                  recentlyWatchedBrowseFilter = !Configuration.Configuration.Instance.KioskSession.Browse.ShowDealsBrowseFilterButton && !Configuration.Configuration.Instance.KioskSession.Browse.EnableSonySweepstakes && !Configuration.Configuration.Instance.KioskSession.Browse.Show99CentsBrowseFilterButton;
                  if (recentlyWatchedBrowseFilter && hasInventory)
                  {
                    recentlyWatchedBrowseFilter = HasBrowseViewFilterProducts(BrowseViewFilter.NewReleases, BrowseSort.BrowseOffering);
                  }
                  break;
                case Model.KioskClientService.Campaign.BrowseFilter.Value:
                  dealsBrowseFilter = Configuration.Configuration.Instance.KioskSession.Browse.ShowDealsBrowseFilterButton;
                  if (dealsBrowseFilter && hasInventory)
                  {
                    dealsBrowseFilter = HasBrowseViewFilterProducts(BrowseViewFilter.Deals, BrowseSort.MovieGameOrVGPrice);
                  }
                  break;
              }
              if (newReleaseBrowseFilter || availableReleaseBrowseFilter || recentlyWatchedBrowseFilter || dealsBrowseFilter)
              {
                imageList.Add(
                    new ClickableImageModel()
                    {
                      ImageUrl = startAssetControl.Asset?.FullPath,
                      ClickAction = () => { GoToBrowseViewBrowseFilterFromScreenSaver(browseFilter); },
                      DisplayDuration = startAssetControl.DisplayDuration,
                    });
              }
            }
            break;
        }
      });

      return imageList;
    }

    /// <summary>
    /// True when the data service returns at least one movie for this filter and sort. A missing
    /// service or a null list gives false.
    /// </summary>
    private static bool HasBrowseViewFilterProducts(BrowseViewFilter browseViewFilter, BrowseSort browseSort)
    {
      List<IKioskProduct> products = null;
      ServiceLocator.Instance.GetService<IDataService>()?.GetProducts(filter: browseViewFilter, browseSort: browseSort, titleFamily: TitleFamily.Movie, products: out products);
      return products?.Count > 0;
    }

    /// <summary>
    /// Checks every carousel entry. A Title matches on its own ProductId, while an MDV product or
    /// title rollup matches when any product it contains has the id. The loop keeps going after a
    /// match, and entries with other types or unexpected data are skipped.
    /// </summary>
    public static bool IsProductInCarousel(long productId)
    {
      var isInCarousel = false;
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel?.CarouselModel?.CarouselDisplayProductModels != null)
      {
        foreach (var displayProductModel in startViewModel.CarouselModel.CarouselDisplayProductModels)
        {
          switch ((displayProductModel.Data as IKioskProduct)?.KioskProductType)
          {
            case KioskProductType.None:
              break;
            case KioskProductType.Title:
              if ((displayProductModel.Data as ITitleProduct).ProductId == productId)
              {
                isInCarousel = true;
              }
              break;
            case KioskProductType.MDVProduct:
              var mdvProduct = displayProductModel.Data as MDVProduct;
              if (mdvProduct is null)
              {
                // Inside a switch within foreach, continue moves on to the next carousel entry.
                continue;
              }
              if (mdvProduct.TitleProducts.Any(product => product.ProductId == productId))
              {
                isInCarousel = true;
              }
              break;
            case KioskProductType.TitleRollup:
              if (displayProductModel.Data is TitleRollupProduct titleRollupProduct)
              {
                if (titleRollupProduct.KioskProducts.Any(product => product.ProductId == productId))
                {
                  isInCarousel = true;
                }
              }
              break;
          }
        }
      }
      return isInCarousel;
    }

    /// <summary>
    /// Rebuilds the text and carousel when forced, or when the carousel holds fewer items than the
    /// campaign's MaxTitles (DefaultCarouselItems when there is none). Example: 9 items against a
    /// limit of 11 triggers a reload, and 11 items does not unless forced. NeedToReloadCarousel is
    /// cleared before rebuilding.
    /// </summary>
    public static void ReloadCarousel(bool force)
    {
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        if (startViewModel.CarouselModel.CarouselDisplayProductModels.Count() < (CarouselControl?.MaxTitles ?? StartViewController.Constants.DefaultCarouselItems) || force)
        {
          Core.LogHelper.Instance.Log("Reloading Carousel");

          ApplicationState.NeedToReloadCarousel = false;
          ConfigureButtonsAndText(startViewModel, null);
          ConfigureCarousel(GetStartViewModelFromView());
        }
      }
    }

    /// <summary>
    /// Teardown when the start view is left. It records the banner impression, stops and removes
    /// the campaign timer, and stops the burn-in, burn-in duration, start idle and ADA timers. A
    /// read the customer has not touched is then stopped with reason Suspending, and the method
    /// blocks until it completes or 3 seconds pass. A read already in use is left to finish.
    /// </summary>
    public static void LeaveStartView(IViewFrameInstance viewFrameInstance)
    {
      RecordAdImpression(GetViewModel<StartViewModel>(viewFrameInstance.Id)?.AdImpression);
      ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.GetTimer(StartViewController.Constants.LoadCampaignTimerName)?.Stop();
      ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.RemoveTimer(StartViewController.Constants.LoadCampaignTimerName);

      // Stop the Burn in timer so the board doesn't try to burn in while we are changing to the next view.
      ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(StartViewController.Constants.BurnInIdleTimerName)?.Stop();
      ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.GetTimer(StartViewController.Constants.BurnInViewDurationTimerName)?.Stop();
      ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.CreateIdleTimer(StartViewController.Constants.StartIdleTimerName)?.Stop();
      ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>()?.GetIdleTimer(StartViewController.Constants.AdaIdleTimerName)?.Stop();

      var trackDataService = ServiceLocator.Instance.GetService<ITrackDataService>();

      if (!_cardReadUserInteractionStarted)
      {
        //if User Has Not yet Initiated Card Read, Cancel the Read.
        if (trackDataService is object)
        {
          trackDataService.StopCardRead(CancelReason.Suspending);
        }
        //wait not more than 3 seconds
        _cardReadComplete.WaitOne(3000);
      }
      StopZeroTouchDisconnectedCardReaderTimer();
    }

    /// <summary>
    /// Creates the campaign timer only if none exists under that name, so repeat visits keep the
    /// running one. Its period comes from the campaign, or Constants.LoadCampaignTimerDuration
    /// without one. When it fires with the start-over view on top, it stops and removes itself,
    /// loads the campaign, prepares to leave and resets the current view. Fired while another view
    /// is on top, it does nothing.
    /// </summary>
    private static void ConfigureLoadCampaignTimer()
    {
      var timer = ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.GetTimer(StartViewController.Constants.LoadCampaignTimerName);
      if (timer is null)
      {
        var loadCampaignTimerDuration = KioskClientService?.Campaign?.LoadCampaignTimerDuration ?? StartViewController.Constants.LoadCampaignTimerDuration;
        timer = ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.CreateTimer(StartViewController.Constants.LoadCampaignTimerName, loadCampaignTimerDuration, loadCampaignTimerDuration,
          //Delegate due to inference in a var.
          (object state) =>
          {
            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            if (viewService is not null && viewService.Peek() == viewService.GetStartOverViewName())
            {
              Core.LogHelper.Instance.Log("StartViewController.ConfigureLoadCampaignTimer");
              BaseViewController.ProcessWPFHit();
              var campaignTimer = ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.GetTimer(StartViewController.Constants.LoadCampaignTimerName);

              // Removing the timer lets ConfigureLoadCampaignTimer create a fresh one on the next
              // visit.
              campaignTimer?.Stop();
              ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>()?.RemoveTimer(StartViewController.Constants.LoadCampaignTimerName);

              KioskClientService?.Campaign?.LoadCampaign();
              PrepareToLeaveStartView();
              OrchestrationService.ResetCurrentView();
            }
          }
        );
        timer?.Start();
      }
    }

    /// <summary>
    /// Overload for handlers without a model at hand. It does nothing when no StartViewModel is
    /// bound to the current view.
    /// </summary>
    private static void CloseTitleRollupOverlay()
    {
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        CloseTitleRollupOverlay(startViewModel);
      }
    }

    /// <summary>
    /// Only a visible overlay is collapsed, and only then is the classic carousel's animation
    /// turned off.
    /// </summary>
    private static void CloseTitleRollupOverlay(StartViewModel startViewModel)
    {
      if (startViewModel.CarouselModel.TitleRollupOverlayModel.Visibility == Visibility.Visible)
      {
        startViewModel.CarouselModel.TitleRollupOverlayModel.Visibility = Visibility.Collapsed;
        startViewModel.CarouselModel.IsAnimationOn = false;
      }
    }

    /// <summary>
    /// Acts only for the BluRayRentals and Games banner types; None, Ad and ADAAd do nothing on
    /// click. Both handled types set the browse state, leave the start view, record the interaction
    /// and analytics event, then show browse_view.
    /// </summary>
    private static void BannerClicked()
    {
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        CloseTitleRollupOverlay(startViewModel);
        switch (startViewModel.BannerType)
        {
          case StartViewBannerType.None:
            break;
          case StartViewBannerType.BluRayRentals:
            Session.Session.Instance.BrowseState.PageNumber = 1;
            Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.NewReleaseBluRay;
            Session.Session.Instance.BrowseState.BrowseMode = BrowseViewFilter.All;
            Session.Session.Instance.BrowseState.TitleType = TitleType.BluRay;
            PrepareToLeaveStartView();
            OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.BluRayBannerClicked), AnalyticsSessionType.Rental);
            AnalyticsService?.AddButtonPressEvent("StartBannerBluRays");
            OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
            break;
          case StartViewBannerType.Games:
            Session.Session.Instance.BrowseState.TitleFamily = TitleFamily.Game;
            Session.Session.Instance.BrowseState.TitleType = TitleType.None;
            Session.Session.Instance.BrowseState.Genre = null;
            Session.Session.Instance.BrowseState.Rating = null;
            Session.Session.Instance.BrowseState.Sort = null;
            PrepareToLeaveStartView();
            OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.GamesBannerClicked), AnalyticsSessionType.Rental);
            AnalyticsService?.AddButtonPressEvent("StartBannerGames");
            OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
            break;
          case StartViewBannerType.Ad:
            break;
          case StartViewBannerType.ADAAd:
            break;
        }
      }
    }

    /// <summary>
    /// Records the impression the model already holds before replacing it. An ad is requested only
    /// when ADA accessibility is off and an ad service exists. The banner is visible exactly when
    /// an image was obtained.
    /// </summary>
    private static void ConfigureBanner(StartViewModel startViewModel)
    {
      RecordAdImpression(startViewModel?.AdImpression);

      var startViewBannerType = StartViewBannerType.None;
      BitmapImage bannerImage = null;

      if (!ApplicationState.IsADAAccessible && AdService is object)
      {
        var adScreenLocation = Model.Ads.AdLocation.Start;
        var renderingAd = AdService?.GetScreenAd(adScreenLocation);

        if (renderingAd is not null)
        {
          startViewBannerType = StartViewBannerType.Ad;
          bannerImage = renderingAd?.Image;
          startViewModel.AdImpression = new Brarito.Rental.Services.KioskClientService.Ads.AdImpression()
          {
            Ad = renderingAd,
            AdLocation = Model.Ads.AdLocation.Start,
          };
        }
      }

      if (startViewModel is not null)
      {
        startViewModel.BannerType = startViewBannerType;
        startViewModel.BannerImage = bannerImage;
        startViewModel.BannerVisibility = bannerImage is null ? Visibility.Collapsed : Visibility.Visible;
      }
    }

    /// <summary>
    /// The ADA idle timer is started by TurnAdaOn. When it expires and a TTS service exists with
    /// TTS disabled, it turns ADA off and rebuilds the carousel. With no TTS service registered,
    /// expiry does nothing.
    /// </summary>
    private static void ConfigureAdaIdleTimer()
    {
      IdleTimerService?.CreateIdleTimer(StartViewController.Constants.AdaIdleTimerName)
      .Initialize(StartViewController.Constants.AdaIdleTimerDuration, () =>
      {
        // For non TTS, we restore the "Normal" carousel after 15 seconds.
        // If there is TTS, it is handled by condition in code-behind.
        var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
        if (ttsService is object && !ttsService.TTSEnabled)
        {
          TurnAdaOff();
          ConfigureCarousel(GetStartViewModelFromView());
        }
      });
    }


    /// <summary>
    /// When the start idle timer expires with the start-over view on top, the orchestration
    /// callback runs and a non-default language is switched back to the default. The timer resets
    /// itself on every expiry, whatever view is showing, so it keeps cycling.
    /// </summary>
    private static void ConfigureStartViewIdleTimer()
    {
      var startIdleTimer = IdleTimerService?.CreateIdleTimer(StartViewController.Constants.StartIdleTimerName);

      startIdleTimer?.Initialize(StartViewController.Constants.StartIdleTimerDuration, () =>
      {
        var viewService = ServiceLocator.Instance.GetService<IViewService>();
        if (viewService?.Peek() == viewService?.GetStartOverViewName())
        {
          OrchestrationService.InvokeStartIdleTimerCallback();

          Core.LogHelper.Instance.Log("Current Culture: {0} Default Culture: {1}", OrchestrationService.GetCulture(), OrchestrationService.GetDefaultCulture());
          if (OrchestrationService.GetCulture() != OrchestrationService.GetDefaultCulture())
          {
            ToggleLocalizationCulture();
          }
        }
        startIdleTimer?.Reset();
      });

      startIdleTimer?.Start();
    }

    /// <summary>
    /// Sets up burn-in protection. After the idle timeout (the A/B screen-saver timeout, or
    /// BurnInTimeout in return-only mode), the view switches to the animated screen saver if
    /// campaign images exist. Otherwise it keeps the rotating carousel and starts the burn-in
    /// duration timer. turnOffBurnInView restores the normal look and restarts idle tracking. It
    /// runs when the duration timer fires, when the screen saver is exited, and after a burn-in
    /// exit.
    /// </summary>
    private static void ConfigureBurnInTimers(StartViewModel startViewModel)
    {
      var timerService = ServiceLocator.Instance.GetService<ITimerService>();
      var burnInIdleTimer = IdleTimerService?.CreateIdleTimer(StartViewController.Constants.BurnInIdleTimerName);
      var screenSaverTimeout = Configuration.Configuration.Instance.Current.ABTesting.ScreenSaverTimeout;
      if (startViewModel.IsReturnOnlyMode)
      {
        screenSaverTimeout = Configuration.Configuration.Instance.BurnInTimeout;
      }
      // The idle timer stops itself on expiry so it does not fire again while burn-in is showing;
      // turnOffBurnInView starts it again.
      burnInIdleTimer.Initialize(screenSaverTimeout, () =>
      {
        burnInIdleTimer.Stop();
        if (startViewModel.ScreenSaverModel?.ImageModels?.Count > 0)
        {
          startViewModel.UseClassicStartView = false;
          startViewModel.UseScreenSaverStartView = true;
          startViewModel.CarouselModel.IsAnimationOn = false;
          startViewModel.CarouselTestModel.IsAnimationOn = false;
          startViewModel.UseTestScreenSaver = true;
          startViewModel.ScreenSaverModel.IsAnimationOn = true;
        }
        else
        {
          startViewModel.UseClassicStartView = false;
          startViewModel.UseScreenSaverStartView = true;
          startViewModel.CarouselModel.IsAnimationOn = false;
          startViewModel.CarouselTestModel.IsAnimationOn = true;
          startViewModel.UseTestScreenSaver = false;
          startViewModel.ScreenSaverModel.IsAnimationOn = false;
          timerService.GetTimer(StartViewController.Constants.BurnInViewDurationTimerName)?.Start();
        }
        startViewModel.UseTestStartView = false;
        startViewModel.UseRentAndBuyTestStartView = false;
        startViewModel.IsBurnInView = false;
        startViewModel.BurnInVisibility = Visibility.Collapsed;

        // Return-only mode overrides the branch above: all animation and the screen saver are
        // turned off, and the duration timer is started.
        if (startViewModel.IsReturnOnlyMode)
        {
          startViewModel.UseClassicStartView = false;
          startViewModel.UseScreenSaverStartView = true;
          startViewModel.CarouselModel.IsAnimationOn = false;
          startViewModel.CarouselTestModel.IsAnimationOn = false;
          startViewModel.UseTestScreenSaver = false;
          startViewModel.ScreenSaverModel.IsAnimationOn = false;
          timerService.GetTimer(StartViewController.Constants.BurnInViewDurationTimerName)?.Start();
        }
      });
      burnInIdleTimer.Start();
      // Restores the normal start screen. It re-applies the theme for the current time, which may
      // now fall on the other side of the dark-mode window. It then resets the layout flags, stops
      // the duration timer and restarts the idle timer.
      Action turnOffBurnInView = () =>
      {
        var startViewUserControl = GetStartViewUserControl();
        if (startViewUserControl is not null)
        {
          if (IsDarkMode)
          {
            SetDarkMode(startViewModel, startViewUserControl);
          }
          else
          {
            SetLightMode(startViewModel, startViewUserControl);
          }
        }
        startViewModel.UseClassicStartView = false;
        startViewModel.UseScreenSaverStartView = true;
        startViewModel.CarouselModel.IsAnimationOn = false;
        startViewModel.CarouselTestModel.IsAnimationOn = true;
        startViewModel.UseTestStartView = false;
        startViewModel.UseRentAndBuyTestStartView = false;
        startViewModel.IsBurnInView = false;
        startViewModel.BurnInVisibility = Visibility.Visible;
        if (startViewModel.IsReturnOnlyMode)
        {
          startViewModel.CarouselModel.IsAnimationOn = false;
          startViewModel.CarouselTestModel.IsAnimationOn = false;
        }
        startViewModel.UseTestScreenSaver = false;
        startViewModel.ScreenSaverModel.IsAnimationOn = false;
        timerService.GetTimer(StartViewController.Constants.BurnInViewDurationTimerName)?.Stop();
        burnInIdleTimer.Start();
      };
      // Leaving through the burn-in view counts as a user interaction and an analytics press
      // before restoring. Leaving the screen saver calls turnOffBurnInView directly and records
      // neither.
      Action turnOffStartIdleTimer = () =>
      {
        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.TurnOffBurnInViewButtonClicked), AnalyticsSessionType.Rental);
        AnalyticsService?.AddButtonPressEvent("StartStartBrowsing");
        turnOffBurnInView();
      };
      // The duration timer is created here with BurnInViewDuration for both timing arguments. In
      // this class it is started only from the idle callback and from the return-only branch.
      timerService.CreateTimer(StartViewController.Constants.BurnInViewDurationTimerName, Configuration.Configuration.Instance.BurnInViewDuration, Configuration.Configuration.Instance.BurnInViewDuration,
        //Delegate due to inference in a var.
        (object state) =>
        {
          turnOffBurnInView();
        }
      );
      startViewModel.OnExitBurnInView += turnOffStartIdleTimer;
      startViewModel.OnExitTestScreenSaver += turnOffBurnInView;
    }

    /// <summary>
    /// Closes any title-rollup overlay first. When no TTS service exists or TTS is disabled, it
    /// flips ADA based on IsABEOn, then rebuilds the banner (ads are skipped while ADA is
    /// accessible) and the carousel. With TTS enabled the mode is left unchanged. In every case the
    /// press starts a user interaction and an analytics event named from IsABEOn.
    /// </summary>
    private static void ToggleAdaMode()
    {
      CloseTitleRollupOverlay();
      var ttsService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      // Unless Using TTS, just toggle ada on and off. But when using TTS,
      // we want to leave Ada on to keep from toggling the Carousel.
      if (ttsService is null || !ttsService.TTSEnabled)
      {
        if (ApplicationState.IsABEOn)
        {
          TurnAdaOff();
        }
        else
        {
          TurnAdaOn();
        }
        ConfigureBanner(GetStartViewModelFromView());
        ConfigureCarousel(GetStartViewModelFromView());
      }
      // We still want to count reading from the TTS service, even
      // if it is using the ADA Label and text.
      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ADAModeButtonClicked), AnalyticsSessionType.Rental);
      AnalyticsService?.AddButtonPressEvent(ApplicationState.IsABEOn ? "StartADAOn" : "StartADAOff");
    }

    /// <summary>
    /// These accessors look the service up on every access and do not cache it.
    /// </summary>
    private static IIdleTimerService IdleTimerService
    {
      get
      {
        return ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IIdleTimerService>();
      }
    }

    private static ITimerService TimerService
    {
      get
      {
        return ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.ITimerService>();
      }
    }

    private static IAdService AdService
    {
      get
      {
        return ServiceLocator.Instance.GetService<Brarito.Rental.Model.Ads.IAdService>();
      }
    }

    private static Brarito.Rental.Model.KioskClientService.IKioskClientService KioskClientService
    {
      get
      {
        return ServiceLocator.Instance.GetService<Model.KioskClientService.IKioskClientService>();
      }
    }

    /// <summary>
    /// Null when there is no kiosk client service or campaign. Callers then fall back to the values
    /// in Constants.
    /// </summary>
    private static Brarito.Rental.Model.KioskClientService.Campaign.ICarouselControl CarouselControl
    {
      get
      {
        return KioskClientService?.Campaign?.GetCarouselControl();
      }
    }

    /// <summary>
    /// Null without a campaign, in which case ConfigureScreenSaverImages returns an empty list.
    /// </summary>
    private static IList<Brarito.Rental.Model.KioskClientService.Campaign.IStartAssetControl> StartAssetControls
    {
      get
      {
        return KioskClientService?.Campaign?.GetStartAssetControls();
      }
    }

    /// <summary>
    /// Turning ADA off stops its idle timer, and turning it on starts it. With TTS disabled, ADA
    /// therefore reverts when that timer expires.
    /// </summary>
    private static void TurnAdaOff()
    {
      SetAdaMode(false);
      IdleTimerService?.GetIdleTimer(StartViewController.Constants.AdaIdleTimerName)?.Stop();
    }

    private static void TurnAdaOn()
    {
      SetAdaMode(true);
      IdleTimerService?.GetIdleTimer(StartViewController.Constants.AdaIdleTimerName)?.Start();
    }

    /// <summary>
    /// Writes IsADAAccessible, then updates the current view model if one is bound. The label and
    /// checkmark follow the new state. The ADA button style and icon depend only on the light or
    /// dark theme. Sign-in visibility is recomputed because it reads IsADAAccessible.
    /// </summary>
    private static void SetAdaMode(bool adaEnabled)
    {
      ApplicationState.IsADAAccessible = adaEnabled;
      Core.LogHelper.Instance.Log("ADA mode turned {0}.", ApplicationState.IsADAAccessible ? "On" : "Off");
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        startViewModel.AdaTurnedOnLabelVisibility = adaEnabled ? Visibility.Visible : Visibility.Collapsed;
        var startViewUserControl = GetStartViewUserControl();
        if (startViewUserControl is not null)
        {
          if (IsDarkMode)
          {
            startViewModel.AdaButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_dark_medium_secondary_style");
            startViewModel.AdaButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Handicapped Icon white.png";
          }
          else
          {
            startViewModel.AdaButtonStyle = WPFFunctions.GetStyle(startViewUserControl, "button_light_medium_secondary_style");
            startViewModel.AdaButtonImageSource = "pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/Handicapped Icon purple.png";
          }
        }
        startViewModel.AdaButtonCheckmarkVisibility = adaEnabled ? Visibility.Visible : Visibility.Collapsed;

        SetSignInButtonVisibility(startViewModel);
      }
    }

    /// <summary>
    /// Reads DataContext on the calling thread. Returns null when the control is not found or is
    /// bound to something other than a StartViewModel.
    /// </summary>
    private static StartViewModel GetStartViewModelFromView()
    {
      return GetStartViewUserControl()?.DataContext as StartViewModel;
    }

    /// <summary>
    /// The language button counts as a user interaction, then switches between the default and the
    /// other culture.
    /// </summary>
    private static void ToggleLanguage()
    {
      CloseTitleRollupOverlay();
      LogHelper.Instance.Log("language_toggle, setting language_switch=true");
      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.LanguageButtonClicked), AnalyticsSessionType.Rental);
      AnalyticsService?.AddButtonPressEvent("StartLanguageToggle");
      Core.LogHelper.Instance.Log("Function:switch_language()");
      ToggleLocalizationCulture();
    }

    /// <summary>
    /// Builds both carousel models from scratch on each call and attaches handlers to the new
    /// instances. Both models share one list of display items, and return-only mode gets an empty
    /// list. Example: 8 products against a minimum of 9 hides the rotating carousel and shows the
    /// loading-titles image. With 9 or more products, the carousel shows and the image hides.
    /// </summary>
    private static void ConfigureCarousel(StartViewModel startViewModel)
    {
      if (startViewModel is not null)
      {
        var model = new CarouselModel();
        model.OnDisplayProductModelSelected += CarouselModel_OnDisplayProductModelSelected;
        model.OnAddDisplayProductModel += CarouselModel_OnAddDisplayProductModel;
        model.OnTitleRollupOverlayCancel += CarouselModel_OnTitleRollupOverlayCancel;
        model.OnTitleRollupOverlayTimeout += CarouselModel_OnTitleRollupOverlayTimeout;
        model.OnTitleRollupOverlayAddDVD += CarouselModel_OnTitleRollupOverlayAddDVDProduct;
        model.OnTitleRollupOverlayAddBluray += CarouselModel_OnTitleRollupOverlayAddBlurayProduct;
        model.OnTitleRollupOverlayAdd4kUhd += CarouselModel_OnTitleRollupOverlayAdd4kUhdProduct;
        model.OnTitleRollupOverlayVisibilityChange += CarouselModel_OnTitleRollupOverlayVisibilityChange;

        var shoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
        // The add button shows only when a cart exists and is not full. A missing cart service or
        // cart counts as full.
        model.ShowAddButton = !(shoppingCart?.CurrentRentalShoppingCart?.IsFull ?? true);

        // Rental data is refreshed, if needed, before carousel products are requested.
        OrchestrationService.RentalRefreshIfNeeded();

        var centerCarouselItems = startViewModel.IsReturnOnlyMode ? new List<IKioskProduct>() : OrchestrationService.RentalGetCarouselProducts(CarouselControl?.MaxTitles ?? StartViewController.Constants.DefaultCarouselItems);

        var displayProducts = new List<DisplayProductModel>();

        foreach (IKioskProduct kioskProduct in centerCarouselItems)
        {
          var item = new DisplayProductModel() { Data = kioskProduct };
          item.ConfigureForCarousel();
          item.AddButtonLabelText = Resources.carousel_add_button_label;
          item.Image = OrchestrationService.GetProductBitmapImage(kioskProduct);
          displayProducts.Add(item);
        }

        model.CarouselDisplayProductModels = displayProducts;
        model.IsAnimationOn = false;

        var carouselTestModel = new CarouselTestModel();
        carouselTestModel.OnDisplayProductModelSelected += CarouselModel_OnDisplayProductModelSelected;
        carouselTestModel.CarouselDisplayProductModels = displayProducts;
        // Hidden in return-only mode, or when fewer than MinimumCarouselItems products came back.
        carouselTestModel.CarouselVisibility = startViewModel.IsReturnOnlyMode || displayProducts.Count < StartViewController.Constants.MinimumCarouselItems ? Visibility.Collapsed : Visibility.Visible;
        // The rotation delay comes from the campaign, or DefaultRotationDelay when there is none.
        carouselTestModel.RotationDelay = CarouselControl?.DisplayDuration ?? StartViewController.Constants.DefaultRotationDelay;
        carouselTestModel.IsAnimationOn = !startViewModel.IsReturnOnlyMode;
        carouselTestModel.IsStartViewAdABTest = false;
        carouselTestModel.IsScreenSaverStartView = true;
        carouselTestModel.IsDarkMode = IsDarkMode;

        startViewModel.CarouselModel = model;
        startViewModel.CarouselTestModel = carouselTestModel;

        startViewModel.CarouselGridRowHeight = 438;

        // A null item list makes the comparison false, so the loading image is shown.
        startViewModel.LoadingTitlesImageVisibility = startViewModel.IsReturnOnlyMode || startViewModel.CarouselModel?.CarouselDisplayProductModels?.Count >= StartViewController.Constants.MinimumCarouselItems ? Visibility.Collapsed : Visibility.Visible;
      }
    }

    /// <summary>
    /// Opening the rollup overlay marks the session as in the add-product flow, which makes
    /// ZeroTouchCardRead skip, and remembers the overlay's product. Closing it only clears the
    /// product. In this class, the cancel and timeout handlers clear the flag.
    /// </summary>
    private static void CarouselModel_OnTitleRollupOverlayVisibilityChange(Visibility newVisibility)
    {
      if (newVisibility == Visibility.Visible)
      {
        if (Session.Session.Instance is not null)
        {
          Session.Session.Instance.IsInAddProductFlow = true;
        }

        var currentProduct = GetStartViewModelFromView()?.CarouselModel?.TitleRollupOverlayModel?.BrowseItemModel?.Data as IKioskProduct;
        Session.Session.Instance.BrowseState.CenterCarouselProduct = currentProduct;
      }
      else
      {
        Session.Session.Instance.BrowseState.CenterCarouselProduct = null;
      }
    }

    /// <summary>
    /// Each format button adds the first rollup product of that type. When the rollup has none,
    /// AddProductToCart ignores the resulting null.
    /// </summary>
    private static void CarouselModel_OnTitleRollupOverlayAddBlurayProduct(IBrowseItemModel browseItemModel, object parameter)
    {
      if (browseItemModel?.Data is TitleRollupProduct titleRollupProduct)
      {
        AddProductToCart(titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.BluRay));
      }
    }

    private static void CarouselModel_OnTitleRollupOverlayAdd4kUhdProduct(IBrowseItemModel browseItemModel, object parameter)
    {
      if (browseItemModel?.Data is TitleRollupProduct titleRollupProduct)
      {
        AddProductToCart(titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.UHD));
      }
    }

    private static void CarouselModel_OnTitleRollupOverlayAddDVDProduct(IBrowseItemModel browseItemModel, object parameter)
    {
      if (browseItemModel?.Data is TitleRollupProduct titleRollupProduct)
      {
        AddProductToCart(titleRollupProduct.KioskProducts.FirstOrDefault(x => x.TitleType == TitleType.DVD));
      }
    }

    /// <summary>
    /// The overlay timed out: the session leaves the add-product flow and the classic carousel
    /// animation stops, with no interaction recorded.
    /// </summary>
    private static void CarouselModel_OnTitleRollupOverlayTimeout(IBrowseItemModel browseItemModel, object parameter)
    {
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        if (Session.Session.Instance is not null)
        {
          Session.Session.Instance.IsInAddProductFlow = false;
        }
        startViewModel.CarouselModel.IsAnimationOn = false;
      }
    }

    /// <summary>
    /// Cancel pressed: same as a timeout, but it also counts as a user interaction and records its
    /// analytics event.
    /// </summary>
    private static void CarouselModel_OnTitleRollupOverlayCancel(IBrowseItemModel browseItemModel, object parameter)
    {
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        if (Session.Session.Instance is not null)
        {
          Session.Session.Instance.IsInAddProductFlow = false;
        }
        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.TitleRollupOverlayCancelClicked), AnalyticsSessionType.Rental);
        AnalyticsService?.AddButtonPressEvent("StartCarouselCancelAddItem");
        startViewModel.CarouselModel.IsAnimationOn = false;
      }
    }

    /// <summary>
    /// Add button on a carousel item. Titles and MDV products go straight to the cart. A title
    /// rollup opens the overlay so a disc format is chosen first. Both paths stop the animation on
    /// both carousels.
    /// </summary>
    private static void CarouselModel_OnAddDisplayProductModel(IBrowseItemModel browseItemModel, object parameter)
    {
      var kioskProduct = browseItemModel.Data as IKioskProduct;
      if (kioskProduct is not null)
      {
        var startViewModel = GetStartViewModelFromView();
        if (startViewModel is not null)
        {
          switch (kioskProduct.KioskProductType)
          {
            case KioskProductType.None:
              break;
            case KioskProductType.Title:
            case KioskProductType.MDVProduct:
              startViewModel.CarouselModel.IsAnimationOn = false;
              startViewModel.CarouselTestModel.IsAnimationOn = false;

              AddProductToCart(kioskProduct as ITitleProduct);
              break;
            case KioskProductType.TitleRollup:
              startViewModel.CarouselModel.IsAnimationOn = false;
              startViewModel.CarouselTestModel.IsAnimationOn = false;
              TitleRollupUtilities.ConfigureTitleRollupOverlay(browseItemModel, startViewModel.CarouselModel.TitleRollupOverlayModel, false, false);
              break;
          }
        }
      }
    }

    /// <summary>
    /// Records the interaction, marks the product as added from the carousel and resets the browse
    /// filters to its family before adding. A product with a multi-night price, or a sellable
    /// in-stock movie or game, goes through the multi-night flow, unless an in-cart promo offer has
    /// been made and not cancelled. Everything else is added directly.
    /// </summary>
    private static void AddProductToCart(ITitleProduct titleProduct)
    {
      if (titleProduct is not null)
      {
        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.AddProductCarouselButtonClicked), AnalyticsSessionType.Rental);
        AnalyticsService?.AddButtonPressEvent("StartAddToCart");

        Session.Session.Instance.BrowseState.ProductAddedFromCarousel = true;

        SetBrowseFiltersBasedOnSelectedProduct(titleProduct);

        var shoppingcart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
        var offerModeInCartPromo = shoppingcart is not null && shoppingcart.InCartPromoOfferMade && !shoppingcart.InCartPromoOfferCancel;

        if ((titleProduct.HasMultiNightPrice ||
            (titleProduct.IsSellableAndInStock && (titleProduct.IsMovie || titleProduct.IsGame))) && !offerModeInCartPromo)
        {
          BrowseFunctions.AddMultiNightPricedProductToCart(titleProduct, "start_view");
        }
        else
        {
          BrowseFunctions.AddProductToCart(titleProduct, false);
        }

      }
    }

    /// <summary>
    /// Browse opens on the product's title family, with type, genre, rating and sort cleared.
    /// </summary>
    private static void SetBrowseFiltersBasedOnSelectedProduct(ITitleProduct titleProduct)
    {
      if (titleProduct is not null)
      {
        Session.Session.Instance.BrowseState.TitleFamily = titleProduct.TitleFamily;
        Session.Session.Instance.BrowseState.TitleType = TitleType.None;
        Session.Session.Instance.BrowseState.Genre = null;
        Session.Session.Instance.BrowseState.Rating = null;
        Session.Session.Instance.BrowseState.Sort = null;
      }
    }

    /// <summary>
    /// Tapping carousel art shows browse_view and then product_detail_view on top of it, so going
    /// back from details lands on browse. The selection, interaction and analytics are recorded for
    /// any product. The view change happens only when the data can be used as an ITitleProduct and
    /// the start model is found.
    /// </summary>
    private static void CarouselModel_OnDisplayProductModelSelected(IBrowseItemModel browseItemModel, object parameter)
    {
      var kioskProduct = browseItemModel.Data as IKioskProduct;
      if (kioskProduct is not null)
      {
        Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct = kioskProduct;
        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ProductCarouselClicked), AnalyticsSessionType.Rental);
        AnalyticsService?.AddButtonPressEvent("StartCarouselArt");
        switch (kioskProduct.KioskProductType)
        {
          case KioskProductType.None:
            break;
          case KioskProductType.Title:
          case KioskProductType.MDVProduct:
          case KioskProductType.TitleRollup:
            ITitleProduct titleProduct = kioskProduct as ITitleProduct;
            if (titleProduct is not null)
            {
              var startViewModel = GetStartViewModelFromView();
              if (startViewModel is not null)
              {
                startViewModel.CarouselModel.IsAnimationOn = false;
                startViewModel.CarouselTestModel.IsAnimationOn = false;

                SetBrowseFiltersBasedOnSelectedProduct(titleProduct);
                OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
                Session.Session.Instance.BrowseState.ProductSelectedFromCarousel = true;
                var viewService = ServiceLocator.Instance.GetService<IViewService>();
                // Captured after browse_view is shown, so it records whichever view is on top at
                // that moment.
                Session.Session.Instance.BrowseState.ProductDetailShownFromView = viewService.Peek();
                PrepareToLeaveStartView();

                var analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
                if ((kioskProduct as ITitleProduct) is not null && analyticsService is not null)
                {
                  analyticsService.AddData(ProductData.ToProductData(kioskProduct as ITitleProduct));
                }

                OrchestrationService.ViewShow("product_detail_view");
              }
            }
            break;
        }
      }
    }

    /// <summary>
    /// Switches from the default culture to the other one, or from a non-default culture back to
    /// the default. The start view is prepared for leaving, and the cached default-culture flag is
    /// reset, before the culture changes. The localization reload callback runs last.
    /// </summary>
    private static void ToggleLocalizationCulture()
    {
      string cultureToSwitchTo = null;
      if (OrchestrationService.GetCulture() == OrchestrationService.GetDefaultCulture())
      {
        cultureToSwitchTo = OrchestrationService.GetOtherCulture();
      }
      else
      {
        cultureToSwitchTo = OrchestrationService.GetDefaultCulture();
      }

      LogHelper.Instance.Log("Toggling Culture to {0}", cultureToSwitchTo);

      PrepareToLeaveStartView();
      ServiceLocator.Instance.GetService<IConfiguration>()?.ResetCachedIsDefaultCulture();

      OrchestrationService.SetCulture(cultureToSwitchTo);
      OrchestrationService.InvokeLocalizationReloadCallback();
    }

    /// <summary>
    /// Reapplies every localized string. It runs at setup and after each zero-touch start, so the
    /// text follows the current UI culture. Spanish uses the medium text style and other cultures
    /// the large one. While someone is signed in, the sign-in button shows sign-out text and the
    /// sign-up text and separator are null.
    /// </summary>
    private static void SetCultureSpecificText(StartViewModel startViewModel, FrameworkElement startViewUserControl)
    {
      OrchestrationService.SetCurrentUICulture();
      var useRentAndBuyTestStartViewLayout = false;
      startViewModel.ExtraLargeButtonTextStyle = WPFFunctions.GetStyle(startViewUserControl, OrchestrationService.IsCultureSpanish() ? "button_text_medium_style" : "button_text_large_style");
      startViewModel.AllMoviesButtonTextLine1 = string.Format($"{Resources.movie_button_rent_label} {Resources.Alt_StartView_Movies}");
      startViewModel.AllMoviesButtonTextLine2 = useRentAndBuyTestStartViewLayout ? Resources.start_view_rent_and_buy_button : Resources.Alt_StartView_Movies;
      startViewModel.PickUpButtonText = Resources.start_view_pickup_button_text.ToUpper();
      startViewModel.ReturnButtonText = Resources.return_button_label;
      startViewModel.ToggleLanguageButtonText = useRentAndBuyTestStartViewLayout ? Resources.start_view_rent_and_buy_toggle_language_button : Resources.toggle_language_button_label;
      startViewModel.BurnInViewLabelText = Resources.burn_in_view_label;
      startViewModel.BuyMoviesOrGamesButtonTextLine1 = Resources.buy_movies_button_text;
      startViewModel.BuyMoviesOrGamesButtonTextLine2 = Resources.buy_movies_or_games_line2;
      startViewModel.AdaTurnedOnLabelText = Resources.ada_turned_on_label_text;
      startViewModel.ToggleSignInButtonText = PersonalizationFunctions.IsSignedIn ? Resources.sign_out_button : Resources.button_sign_in;
      startViewModel.SignUpButtonText = PersonalizationFunctions.IsSignedIn ? null : Resources.button_sign_up;
      startViewModel.SignInUpButtonSeparator = PersonalizationFunctions.IsSignedIn ? null : Resources.button_sign_in_sign_up_separator;
      startViewModel.SignInButtonTooltipText = Resources.sign_in_button_tooltip_text;

      startViewModel.AdaTurnedOnLabelVisibility = ApplicationState.IsADAAccessible ? Visibility.Visible : Visibility.Collapsed;

      startViewModel.KioskClosingMessageText1 = Resources.start_view_kiosk_closing_message1;
      startViewModel.KioskClosingMessageText2 = Resources.start_view_kiosk_closing_message2;
    }

    /// <summary>
    /// Common step before leaving or resetting. It closes the overlay and stops all three
    /// animations so nothing runs while the next view loads. When IsABEOn is set, it forces
    /// IsADAAccessible to true for the next view.
    /// </summary>
    private static void PrepareToLeaveStartView()
    {
      CloseTitleRollupOverlay();

      var model = GetStartViewModelFromView();
      if (model is not null)
      {
        if (model.CarouselModel is not null)
        {
          model.CarouselModel.IsAnimationOn = false;
        }
        if (model.CarouselTestModel is not null)
        {
          model.CarouselTestModel.IsAnimationOn = false;
        }
        if (model?.ScreenSaverModel is not null)
        {
          model.ScreenSaverModel.IsAnimationOn = false;
        }
      }

      //ensure when handicap mode is on, to set AdaEnabled equal to ABEOn so the ABE setting is on e.g. bigger buttons 
      if (ApplicationState.IsABEOn)
      {
        ApplicationState.IsADAAccessible = true;
      }
    }

    /// <summary>
    /// Rent movies button: opens the Movie family with the default browse state.
    /// </summary>
    private static void GoToMovieBrowseView()
    {
      PrepareToLeaveStartView();

      GoToBrowseView("all_movies_button", Model.KioskProduct.TitleFamily.Movie, "StartMovies");
    }

    private static void GoToRentAndBuyMoviesBrowseView()
    {
      PrepareToLeaveStartView();

      GoToBrowseView("rent_and_buy_movies_button", Model.KioskProduct.TitleFamily.Movie, "StartRentAndBuyMovies");
    }

    /// <summary>
    /// The screen saver's start button counts as a user interaction, then resets the current view
    /// with start_browsing_button as the analytics name.
    /// </summary>
    private static void GoToStartViewFromScreenSaver()
    {
      BaseViewController.ProcessWPFHit();
      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowStartViewFromScreenSaver), AnalyticsSessionType.Rental);
      PrepareToLeaveStartView();

      ResetToStartView("start_browsing_button");
    }

    /// <summary>
    /// Called when the screen saver leaves its last image, comparing the model's age in
    /// milliseconds with StartViewAdTimeout. Example: with a timeout of 60000, a model 75000 old
    /// causes a view reset. A model 30000 old only has its screen-saver animation stopped and
    /// ProcessExitTestScreenSaver called.
    /// </summary>
    private static void GoToStartViewFromScreenSaverLastImage(StartViewModel startViewModel)
    {
      BaseViewController.ProcessWPFHit();

      if (startViewModel.Age.TotalMilliseconds >= Configuration.Configuration.Instance.Current.MarketingAd.StartViewAdTimeout)
      {
        PrepareToLeaveStartView();
        OrchestrationService.ResetCurrentView();
      }
      else
      {
        if (startViewModel?.ScreenSaverModel is not null)
        {
          startViewModel.ScreenSaverModel.IsAnimationOn = false;
        }
        startViewModel?.ProcessExitTestScreenSaver();
      }
    }

    /// <summary>
    /// The button name makes GoToBrowseView open the for-sale list sorted alphabetically.
    /// </summary>
    private static void GoToForSaleMovieBrowseView()
    {
      PrepareToLeaveStartView();
      GoToBrowseView("buy_movies_button", Model.KioskProduct.TitleFamily.Movie, "StartBuyMovies");
    }

    /// <summary>
    /// Title slide click. Analytics receive the rollup product data when it is found, otherwise
    /// just the id. Browse opens with the default state, and product details are pushed on top only
    /// when the rollup is found and is rentable and in stock.
    /// </summary>
    private static void GoToTitleDetailsViewFromScreenSaver(long productGroupId)
    {
      BaseViewController.ProcessWPFHit();

      PrepareToLeaveStartView();

      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView), AnalyticsSessionType.Rental);

      IKioskProduct kioskProduct = null;

      ServiceLocator.Instance.GetService<IDataService>()?.GetTitleRollupProduct(productGroupId: productGroupId, kioskProduct: out kioskProduct);
      var titleRollupProduct = kioskProduct as ITitleRollupProduct;
      if (titleRollupProduct is not null)
      {
        BaseViewController.AnalyticsService?.AddButtonPressEvent("StartScreenSaverTitleDetails")?.AddData(ProductData.ToProductData(titleRollupProduct));
      }
      else
      {
        BaseViewController.AnalyticsService?.AddButtonPressEvent("StartScreenSaverTitleDetails")?.AddData(ProductData.ToProductData(productGroupId));
      }

      Session.Session.Instance.BrowseState.SetDefaultBrowseStateSet();
      OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
      if (titleRollupProduct is not null && (titleRollupProduct as ITitleProduct).IsRentableAndInStock)
      {
        Session.Session.Instance.BrowseState.BrowseSelectionSelectedProduct = kioskProduct;
        OrchestrationService.ViewShow("product_detail_view");
      }
    }

    /// <summary>
    /// Promotion slide click; nothing happens when no promotion can be built from the response. The
    /// promotion is set after browse_view is shown. The cart then revalidates its promo code,
    /// updates the service fee and clears pending loyalty points.
    /// </summary>
    private static void GoToBrowseViewPromotionFromScreenSaver(Model.KioskClientService.Campaign.StartScreenPromotionCodeValidationResponse startScreenPromotionCodeValidationResponse)
    {
      var promotion = PromotionFunctions.CreatePromotionFromPromotionCodeValidationResponse(startScreenPromotionCodeValidationResponse.Code, startScreenPromotionCodeValidationResponse);

      if (promotion is object)
      {
        BaseViewController.ProcessWPFHit();

        PrepareToLeaveStartView();

        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView), AnalyticsSessionType.Rental);
        BaseViewController.AnalyticsService?.AddButtonPressEvent("StartScreenSaverBrowsePromotion");

        Session.Session.Instance.BrowseState.SetDefaultBrowseStateSet();
        OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
        PromotionService.Instance?.SetPromotion(promotion);
        var service = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
        service?.CurrentRentalShoppingCart?.ValidateAndUpdatePromoCode();
        service?.CurrentRentalShoppingCart?.UpdateServiceFee();
        service?.CurrentRentalShoppingCart?.ClearLoyaltyPointsToBeEarned();
      }
    }

    /// <summary>
    /// Filter slide click, applied after the default browse state is set. InStock selects for-sale
    /// items sorted alphabetically. New and Value set their modes only when IsABEOn is off, keeping
    /// the defaults in ABE mode. MostPopular keeps the defaults.
    /// </summary>
    private static void GoToBrowseViewBrowseFilterFromScreenSaver(Model.KioskClientService.Campaign.BrowseFilter browseFilter)
    {
      BaseViewController.ProcessWPFHit();

      PrepareToLeaveStartView();

      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView), AnalyticsSessionType.Rental);
      BaseViewController.AnalyticsService?.AddButtonPressEvent("StartScreenSaverBrowseBrowseFilter")?.AddData(new Model.Analytics.AnalyticsData() { DataType = browseFilter.ToString() });

      Session.Session.Instance.BrowseState.SetDefaultBrowseStateSet();
      switch (browseFilter)
      {
        case Model.KioskClientService.Campaign.BrowseFilter.InStock:
          Session.Session.Instance.BrowseState.BrowseMode = Model.KioskProduct.BrowseViewFilter.AvailableForSale;
          Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.Alphabetical;
          break;
        case Model.KioskClientService.Campaign.BrowseFilter.New:
          if (!ApplicationState.IsABEOn)
          {
            Session.Session.Instance.BrowseState.BrowseMode = Model.KioskProduct.BrowseViewFilter.NewReleases;
            Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.NewReleaseAll;
          }
          break;
        case Model.KioskClientService.Campaign.BrowseFilter.Value:
          if (!ApplicationState.IsABEOn)
          {
            Session.Session.Instance.BrowseState.BrowseMode = Model.KioskProduct.BrowseViewFilter.Deals;
            Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.ValueAll;
          }
          break;
      }

      OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
    }

    /// <summary>
    /// Shared browse entry. It counts as a ShowBrowseView interaction, resets the browse state, and
    /// sets the title family. For the buy buttons it also switches to for-sale items sorted
    /// alphabetically.
    /// </summary>
    private static void GoToBrowseView(string pressedButtonName, Brarito.Rental.Model.KioskProduct.TitleFamily titleFamily, string analyticsButtonName)
    {
      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView), AnalyticsSessionType.Rental);
      BaseViewController.AnalyticsService?.AddButtonPressEvent(analyticsButtonName);

      Session.Session.Instance.BrowseState.SetDefaultBrowseStateSet();
      Session.Session.Instance.BrowseState.TitleFamily = titleFamily;

      if (pressedButtonName == "buy_movies_button" || pressedButtonName == "buy_games_button")
      {
        Session.Session.Instance.BrowseState.BrowseMode = Model.KioskProduct.BrowseViewFilter.AvailableForSale;
        Session.Session.Instance.BrowseState.BrowseSelectedSort = BrowseSelectedSort.Alphabetical;
      }

      OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
    }

    /// <summary>
    /// Records which button caused the reset, then resets the current view.
    /// </summary>
    private static void ResetToStartView(string pressedButtonName)
    {
      BaseViewController.AnalyticsService?.AddButtonPressEvent("StartPressedButton", pressedButtonName);

      OrchestrationService.ResetCurrentView();
    }

    /// <summary>
    /// Pickup: marks the reservation flow and runs the pickup script, without recording an
    /// interaction here.
    /// </summary>
    private static void GoToPickupReservationSwipeView()
    {
      PrepareToLeaveStartView();
      Session.Session.Instance.IsInReservationFlow = true;
      OrchestrationService.ExecuteScript("pickup_reserved_product");
    }

    /// <summary>
    /// Lock object used by GoToReturnProductView.
    /// </summary>
    private static object _lockObject = new object();
    /// <summary>
    /// Return button handler, run under a named lock through LockHelper.TryLockObject. It proceeds
    /// only when the session is not already in the return flow (a null session or browse state
    /// counts as in it) and the button is still enabled. It then sets InReturnFlow, disables the
    /// button and runs the return script. A repeated tap is logged and ignored.
    /// </summary>
    private static void GoToReturnProductView()
    {

      LockHelper.TryLockObject(_lockObject, () => {
        if (!(Session.Session.Instance?.BrowseState?.InReturnFlow ?? true))
        {
          var vm = GetStartViewModelFromView();

          if (vm?.ReturnButtonEnabled == true)
          {
            Session.Session.Instance.BrowseState.InReturnFlow = true;

            if (vm is not null) vm.ReturnButtonEnabled = false;

            PrepareToLeaveStartView();
            OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowReturnView), AnalyticsSessionType.Return);
            BaseViewController.AnalyticsService?.AddButtonPressEvent("StartReturn");
            OrchestrationService.ExecuteScript("return_product");
          }
          else
          {
            Core.LogHelper.Instance.Log("Return button not processed because return button was disabled.");
          }
        }
        else
        {
          Core.LogHelper.Instance.Log("Return button not processed because session is already in return mode.");
        }
      }, "StartReturnProcess");
    }

    /// <summary>
    /// Help: counts as a ShowHelpView interaction and opens the full help view.
    /// </summary>
    private static void GoToHelpDocumentView()
    {
      PrepareToLeaveStartView();
      OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowHelpView), AnalyticsSessionType.Rental);
      BaseViewController.AnalyticsService?.AddButtonPressEvent("StartHelp");
      HelpViewController.ShowFullHelpView(true, true);
    }

    /// <summary>
    /// Asks the orchestration service whether start_view is the current view.
    /// </summary>
    private static bool IsCurrentViewValid(bool logError = true)
    {
      return OrchestrationService.IsCurrentViewValid("start_view", true);
    }

    /// <summary>
    /// Acts only while the start view is current. A signed-in customer gets the logout dialog.
    /// Anyone else gets browse_view pushed underneath, with the sign-in/sign-up dialog shown over
    /// it. The analytics name is chosen from the login state before branching.
    /// </summary>
    private static void ProcessSignInSignOutCommand()
    {
      if (IsCurrentViewValid())
      {
        PrepareToLeaveStartView();
        OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.SignOut), AnalyticsSessionType.Rental);
        AnalyticsService?.AddButtonPressEvent(Session.Session.Instance.PersonalizationSession?.IsLoggedIn == true ? "StartSignOut" : "StartSignIn");
        if (Session.Session.Instance.PersonalizationSession?.IsLoggedIn == true)
        {
          PersonalizationFunctions.ShowLogoutDialog();
        }
        else
        {
          var viewService = ServiceLocator.Instance.GetService<IViewService>();
          Session.Session.Instance.BrowseState.SetDefaultBrowseStateSet();
          AnalyticsService?.AddButtonPressEvent("StartSignInHome");
          viewService.Push("browse_view", BrowseFunctions.GetBrowseViewparameters(), false);

          PersonalizationFunctions.ShowRegularSignInSignUpDialog();
        }
      }
    }

    /// <summary>
    /// Hides the tooltip only on the current model. SetSignInButtonVisibility computes it again on
    /// the next rebuild or ADA change.
    /// </summary>
    private static void SignInButtonTooltipClicked()
    {
      BaseViewController.ProcessWPFHit();
      AnalyticsService?.AddButtonPressEvent("StartSignInTooltip");
      var startViewModel = GetStartViewModelFromView();
      if (startViewModel is not null)
      {
        startViewModel.SignInButtonTooltipVisibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Contactless needs the configuration flag and a reader that has not reached its disconnect
    /// threshold. Once the threshold is reached, zero-touch reads use EMV only.
    /// </summary>
    private static bool UseContactless
    {
      get
      {
        var config = ServiceLocator.Instance.GetService<IConfiguration>();
        var emvReaderHealth = ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskHealth.IEMVReaderHealth>();
        return config.ZeroTouchContactlessEnabled &&
              !emvReaderHealth.ContactlessOffDueToDisconnectThresholdReached;
      }
    }


    /// <summary>
    /// The timer names let the timer services hand out the same shared timer to
    /// ConfigureStartView's helpers and to LeaveStartView. The durations and counts are passed
    /// unchanged to those services and to the carousel. MinimumCarouselItems (9) sits below
    /// DefaultCarouselItems (11), so a full default carousel always passes the visibility check.
    /// </summary>
    public class Constants
    {
      public static string BurnInIdleTimerName = "burn-in-timer";
      public static string BurnInViewDurationTimerName = "burn-in-view-duration-timer";

      public static string StartIdleTimerName = "start-idle-timer";
      public static int StartIdleTimerDuration = 30000;

      public static string AdaIdleTimerName = "ada_idle_timer";
      public static int AdaIdleTimerDuration = 15000;

      public static string ZeroTouchDisconnectedCardReaderTimerName = "ZeroTouchDisconnectedCardReaderTimer";

      public static int DefaultCarouselItems = 11;
      public static int MinimumCarouselItems = 9;
      public static int DefaultRotationDelay = 2;

      public static string LoadCampaignTimerName = "load-campaign-timer";
      public static int LoadCampaignTimerDuration = 2220000;
    }
  }
}
