/*
 * Handles the rental kiosk's startup, its session restarts and its maintenance mode, using
 * services fetched from ServiceLocator on each use. SetupTheRentalApplication registers the
 * services and runs InitializeDesktop, which hooks up culture, text-to-speech, themes and the
 * environment, application-state and device-service callbacks; StartTheRentalApplication then
 * shows start_view. CloseOpenSessionAndStartNewRentalSession closes out the current cart, card
 * reads and kiosk client session, then StartNewRentalSession replaces Session.Session.Instance and
 * clears the view stack. Card reader, tamper and database events add maintenance mode reasons to
 * ApplicationState, whose add and remove callbacks show or leave the maintenance view. Audio
 * device changes can restart the session, and cart changes refresh the TTS macros.
 */
using DeviceService.ComponentModel;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.REDS.Framework;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI.HtmlControls;

using MaintenanceModeSource = Brarito.Rental.Model.MaintenanceModeSource;
using Error = Brarito.KioskEngine.ComponentModel.Error;


namespace Brarito.Rental.Services
{
  public partial class BraritoRentalService : IBraritoRental
  {
    /// <summary>
    /// Names shared with the timer code. The methods below use the same strings as literals rather
    /// than these constants, so changing a constant alone does not change which timer is started or
    /// looked up.
    /// </summary>
    public class Constants
    {
      public const string DisconnectedCardReaderTimer = "disconnected_usb_card_reader_timer";

      public class Timers
      {
        public const string ReservationExpireTimer = "reservation-expire-timer";
      }
    }

    /// <summary>
    /// Catches any exception from InitializeDesktop and returns it as an "E008" error, so an empty
    /// list means success. A throw partway through leaves the later registration steps in
    /// InitializeDesktop undone.
    /// </summary>
    public ErrorList Initialize()
    {
      ErrorList errorList = new ErrorList();
      try
      {
        InitializeDesktop();
      }
      catch (Exception exception)
      {
        errorList.Add(Error.NewError("E008", "Exception in EngineApplication.InitializeBraritoRental", exception));
      }
      return errorList;
    }

    public bool IsRentalSessionActive()
    {
      return OrchestrationService.IsRentalSessionActive();
    }

    /// <summary>
    /// Resolved again on every access, so it can be null whenever IViewService is not registered;
    /// most callers guard with ?. for that reason.
    /// </summary>
    private IViewService ViewService => ServiceLocator.Instance.GetService<IViewService>();

    /// <summary>
    /// RegisterServices must run before Initialize, because InitializeDesktop resolves everything
    /// it configures through ServiceLocator.
    /// </summary>
    public void SetupTheRentalApplication()
    {
      RegisterServices();
      Initialize();

      // When IConfiguration is not registered, the fan is treated as configured (true).
      HardwareHelper.TurnOnAirExchangerFanIfConfigured(ServiceLocator.Instance.GetService<IConfiguration>()?.ForcedAirExchangerConfigured ?? true, ServiceLocator.Instance.GetService<IResourceBundleService>()?.CurrentBundleName);

      ServiceLocator.Instance.GetService<IRentalHealthService>()?.KioskFunctionCheck();

      BrowseViewController.CacheProductImages();

      CheckReaderValidation();
    }

    /// <summary>
    /// Runs the activation check before the status check; both are skipped when no device service
    /// helper is registered.
    /// </summary>
    private void CheckReaderValidation()
    {
      IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
      deviceServiceClientHelper?.CheckDeviceActivation();
      deviceServiceClientHelper?.CheckDeviceStatus();
    }

    /// <summary>
    /// The zero-minute maintenance statistic is sent only when not in maintenance mode, and a
    /// missing IApplicationState counts as not in maintenance mode. The tamper check runs before
    /// start_view is shown, so a tampered reader's maintenance reason is already added by then.
    /// </summary>
    public void StartTheRentalApplication()
    {
      if (!(ServiceLocator.Instance.GetService<IApplicationState>()?.IsInMaintenanceMode ?? false))
      {
        OrchestrationService.SendHealthServicesMinutesInMaintenanceModeStatistics(0);
      }
      CheckForTamperedCardReader();
      OrchestrationService.ViewShow("start_view");
    }

    /// <summary>
    /// The cart-related steps, including turning ADA off, run only when a cart exists. The TTS
    /// handlers pass clearAudioDeviceConnected as false, so a restart triggered by an audio device
    /// change does not clear the connected state that triggered it.
    /// </summary>
    public void CloseOpenSessionAndStartNewRentalSession(string newSessionContext, bool clearAudioDeviceConnected = true)
    {
      IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
      if (rentalShoppingCart != null)
      {
        OrchestrationService.CloseShoppingCartAnalytics(rentalShoppingCart.ShoppingSessionId, true);
        rentalShoppingCart.Abandon("User chose to abandon session.");
        ApplicationState.Instance.IsADAAccessible = false;

        ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
        if ((textToSpeechService?.TTSEnabled ?? false) && clearAudioDeviceConnected)
        {
          textToSpeechService.ClearAudioDeviceConnected();
        }
      }
      // Correctly save off the EMV track fallback count
      ICardReadAttemptCollection cardReadAttemptCollection = Session.Session.Instance?.CardReadAttemptCollection as ICardReadAttemptCollection;
      // The as-cast yields null when the session's collection does not implement
      // ICardReadAttemptCollection, and then no fallback result is recorded.
      if (cardReadAttemptCollection != null && cardReadAttemptCollection.SupportsTechnicalFallbackTracking)
      {
        // Update kiosk health analytics
        ServiceLocator.Instance.GetService<IEMVReaderHealth>()?.SessionWasInTechnicalFallback(cardReadAttemptCollection.IsInTrackableTechnicalFallback);
      }

      // Track data is cleared before card reads are stopped. When there is no cart, new Guid() is
      // passed as the session id.
      Session.Session.Instance?.ClearTrackData();
      ServiceLocator.Instance.GetService<ITrackDataService>()?.StopAllSessionCardReads(rentalShoppingCart?.ShoppingSessionId ?? new Guid(), CancelReason.SessionEnded);

      // Only a device-service track data service gets the failed (false) authorize result
      // reported.
      if (ServiceLocator.Instance.GetService<ITrackDataService>() is IDeviceServiceTrackDataService)
      {
        ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>()?.ReportAuthorizeResult(false);
      }

      // The kiosk client session is ended here so that StartNewRentalSession can create a new one
      // under the new session's KioskSessionId.
      ServiceLocator.Instance.GetService<IKioskClientService>()?.Session?.End();
      // A shutdown flagged while the session was active is carried out now that it has ended.
      ServiceLocator.Instance.GetService<IKernelService>()?.ExecuteFunction("kernel.applysafeshutdown");

      // Once the current session has been closed out so that remaining items can be added to the purchase history and current receipt history
      // we can start a new session.
      StartNewRentalSession(newSessionContext);
    }

    /// <summary>
    /// Returns early, with no new session, when the view cannot be changed; in that case it only
    /// shows the maintenance view if a reason is pending. With no valid card reader and
    /// CanEnterMaintenanceMode true, it adds the disconnect reason instead of restarting. If
    /// CanEnterMaintenanceMode is false, the normal restart goes ahead even without a valid reader.
    /// </summary>
    private void StartNewRentalSession(string context)
    {
      if (!(ViewService?.IsSafeToChangeView() ?? false))
      {
        LogHelper.Instance.Log("Unable to start new session. view cannot be changed. Current view: " + ViewService?.Peek());
        ShowMaintenanceModeIfNeeded();
        return;
      }
      // True means the normal restart below runs; it is cleared only when maintenance mode is
      // entered for a missing card reader.
      bool flag = true;
      IEnvironmentNotificationService environmentNotificationService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
      if (environmentNotificationService != null && !environmentNotificationService.HasValidCardReader)
      {
        // A fresh session is installed before the check, so CanEnterMaintenanceMode reads session
        // state such as LastCardReadAttemptSuccess from the new session rather than the ended one.
        Session.Session.Instance = new Session.Session();
        if (CanEnterMaintenanceMode())
        {
          flag = false;
          EnterMaintenanceModeBecauseOfDisconnectedCardReader();
        }
      }
      if (flag)
      {
        LogHelper.Instance.Log("Starting new session. context: " + context);

        // remove all the views
        while ((ViewService?.ViewStackCount ?? 0) > 0)
        {
          // Empties the whole stack so the start-over view shown at the end is the only view.
          ViewService.Pop();
        }

        // The reservation timer is started and the idle timer stopped before the new session
        // object exists.
        OrchestrationService.StartTimer("reservation-expire-timer");
        OrchestrationService.StopIdleTimer("idle_timer");
        OrchestrationService.SetThemeAnimationState();
        // Must come before the kiosk client Create call and the browse-state reset, since both
        // read the new instance.
        Session.Session.Instance = new Session.Session();
        ServiceLocator.Instance.GetService<IKioskClientService>()?.Session?.Create(Session.Session.Instance.KioskSessionId);
        Configuration.Configuration.Instance.SessionReload();
        ServiceLocator.Instance.GetService<ITrackDataEncryptionService>()?.RefreshCertificate();
        // Force this to get re-evaluated.
        OrchestrationService.ResetApplicationIdleTimerTimeout();

        // ADA is turned on when TTS is enabled; if it is already true it stays true, and nothing
        // here sets it false.
        if ((ServiceLocator.Instance.GetService<ITextToSpeechService>()?.TTSEnabled ?? false) || ApplicationState.Instance.IsADAAccessible)
        {
          ApplicationState.Instance.IsADAAccessible = true;
        }
        if (ViewService != null)
        {
          ViewService.LastHitActorName = null;
        }
        // Resets browsing to its defaults, showing all items with the DVD title family and no
        // genre, rating or sort selected.
        IBrowseState browseState = Session.Session.Instance?.BrowseState;
        if (browseState != null)
        {
          browseState.BrowseMode = BrowseViewFilter.All;
          browseState.Genre = null;
          browseState.Rating = null;
          browseState.Sort = null;
          browseState.IsShoppingCartFullMessagesOpen = false;
          browseState.ShoppingCartFullMessagesShown = false;
          browseState.TitleFamily = TitleFamily.DVD;
        }
        // The callback and campaign load run after all session state is reset and before the
        // start-over view is shown.
        OrchestrationService.InvokeStartNewRentalSessionCallback();
        ServiceLocator.Instance.GetService<IKioskClientService>()?.Campaign?.LoadCampaign();
        OrchestrationService.ViewShow(ViewService.GetStartOverViewName());
      }
    }

    private void InitializeDesktop()
    {
      IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();

      // The culture macro is set only for a non-empty value; otherwise any existing DefaultCulture
      // macro is left unchanged.
      string defaultCulture = ServiceLocator.Instance.GetService<IStoreManager>().GetDefaultCulture();
      if (!string.IsNullOrEmpty(defaultCulture))
      {
        macroService["DefaultCulture"] = defaultCulture;
      }

      ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      // Existing audio-connection handlers are cleared before this class subscribes. The cart hook
      // is registered only when a TTS service exists.
      if (textToSpeechService != null)
      {
        textToSpeechService.ClearOnAudioDeviceConnectionChanged();
        textToSpeechService.OnAudioDeviceConnectionChanged += HandleTextToSpeechAudioDeviceConnectionChanged;
        RegisterTTSWithRentalShoppingCartService();
      }

      IThemeService themeService = ServiceLocator.Instance.GetService<IThemeService>();
      if (themeService != null)
      {
        // Controls from the three assemblies are registered before a current theme is chosen.
        themeService.RegisterThemedControls("Brarito.Rental.UI.exe");
        themeService.RegisterThemedControls("Brarito.ControlPanel.UI.exe");
        themeService.RegisterThemedControls("Brarito.FMA.UI.dll");

        // Set default theme.
        ITheme theme = themeService.Themes.Find(x => x.Name == "Brarito Classic");
        // If no theme named "Brarito Classic" exists, the current theme is left unchanged and only
        // a log line is written.
        if (theme != null)
        {
          theme.IsDefault = true;
          LogHelper.Instance.Log(string.Format("Set default theme to {0}", theme.Name));
          themeService.CurrentTheme = theme;
          LogHelper.Instance.Log(string.Format("Set current theme to {0}", theme.Name));
        }
        else
        {
          LogHelper.Instance.Log("Unable to set default theme to Brarito Classic");
        }
      }

      // These callbacks are registered before the kiosk client application starts, so events
      // raised once it is running are handled.
      RegisterEnvironmentServiceCallbacks();

      RegisterApplicationStateCallbacks();

      RegisterDeviceServiceCanShutDownHandler();

      ServiceLocator.Instance.GetService<IKioskClientService>()?.Application?.Start();
    }

    /// <summary>
    /// Adds the same CardReader reason code as HandleTamperedCardReader. It touches neither the
    /// idle timer nor the disconnect timer.
    /// </summary>
    private void CheckForTamperedCardReader()
    {
      IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
      if (deviceServiceClientHelper?.IsCardReaderTampered ?? false)
      {
        ApplicationState.Instance.AddMaintenanceModeReason(MaintenanceModeSource.CardReader, "0099CDRR");
      }
    }

    /// <summary>
    /// The handler vetoes shutdown only when the rental application is running and the current
    /// session has received user interaction. For example, running with no interaction returns
    /// true, running with interaction returns false, and not running returns true. A null session
    /// counts as no interaction.
    /// </summary>
    private void RegisterDeviceServiceCanShutDownHandler()
    {
      IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
      if (deviceServiceClientHelper != null)
      {
        deviceServiceClientHelper.RegisterOnDeviceServiceCanShutDownHandler(() =>
        {
          bool deviceServiceCanShutDown = true;
          bool sessionHasReceivedUserInteraction = Session.Session.Instance?.HasReceivedUserInteraction ?? false;
          if (IsRentalApplicationRunning && sessionHasReceivedUserInteraction)
          {
            deviceServiceCanShutDown = false;
          }
          LogHelper.Instance.Log(string.Format("Device Service can shut down check: {0}   Session start trigger action: {1}", deviceServiceCanShutDown, Session.Session.Instance?.SessionStartTriggerAction));
          return deviceServiceCanShutDown;
        });
      }
    }

    /// <summary>
    /// Subscriptions use += with no matching removal here, so calling this twice would run each
    /// handler twice per event.
    /// </summary>
    private void RegisterApplicationStateCallbacks()
    {
      ApplicationState.Instance.OnAddMaintenanceModeReasonHandler += HandleOnAddMaintenanceModeReason;
      ApplicationState.Instance.OnRemoveMaintenanceModeReasonHandler += HandleOnRemoveMaintenanceModeReason;
    }

    /// <summary>
    /// When the last reason is removed, the session restarts only if the rental app is running, the
    /// maintenance view is showing and the reader is not tampered. Otherwise the maintenance view
    /// stays. The restart goes through the IBraritoRental service, and its context string carries
    /// the removed reason's code.
    /// </summary>
    private void HandleOnRemoveMaintenanceModeReason(IMaintenanceModeReason removedMaintenanceModeReason, List<IMaintenanceModeReason> remainingMaintenanceModeReasons)
    {
      // If we are removing the last maintenance reason and we are in maintenance mode, restart the application
      if (remainingMaintenanceModeReasons == null || remainingMaintenanceModeReasons.Count == 0)
      {
        if (IsRentalApplicationRunning)
        {
          if (ViewService?.IsMaintenanceViewShowing() ?? false)
          {
            // We can't exit maint mode if the card reader is still tampered
            if (!(ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>()?.IsCardReaderTampered ?? false))
            {
              ViewService?.UnwindTo(ViewService.GetStartOverViewName(), true, "clear maintenance view");
              // Fetched from ServiceLocator rather than calling this instance directly; the
              // removed reason's Code may be null, leaving the context string without a code.
              ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("Exit Maintenance Mode Code " + removedMaintenanceModeReason?.Code, true);
            }
          }
        }
      }
      else
      {
        // We are removing a maintenance reason, but stil are adding remaining maintenance reasons.
        // If we are adding remaining maintenance reasons and we are in maintenance mode, show the maintenance view with the most recent maintenance reason
        IViewService viewService = ViewService;
        if (viewService != null ? viewService.IsMaintenanceViewShowing() : false)
        {
          HandleOnAddMaintenanceModeReason(remainingMaintenanceModeReasons.Last());
        }
      }
    }

    /// <summary>
    /// Shows the maintenance view only when the rental app is running and the view service reports
    /// it is not already showing. A null ViewService makes the comparison false and takes the
    /// "already showing" log branch. The show is queued on the UI task scheduler without waiting,
    /// so the caller returns before the view changes. With no scheduler, nothing is shown or
    /// logged.
    /// </summary>
    private void HandleOnAddMaintenanceModeReason(IMaintenanceModeReason maintenanceModeReason)
    {
      if (IsRentalApplicationRunning)
      {
        if (ViewService?.IsMaintenanceViewShowing() == false)
        {
          if (ViewService?.UITaskScheduler != null)
          {
            Task.Factory.StartNew(() =>
            {
              OrchestrationService.ViewShow(ViewService.GetMaintenanceViewName(), maintenanceModeReason?.Code);
            }, CancellationToken.None, TaskCreationOptions.None, ViewService.UITaskScheduler);
          }
        }
        else
        {
          LogHelper.Instance.Log("Not showing maintenance view because it is already showing.");
        }
      }
      else
      {
        // The manifest is read only so the log can name the product that is running instead.
        IManifestInfo manifestInfo = null;
        ServiceLocator.Instance.GetService<IResourceBundleService>()?.GetManifest(out manifestInfo);

        LogHelper.Instance.Log(string.Format("Not showing maintenance view because the rental application is not running.  Current application: {0}", manifestInfo?.ProductName));
      }
    }

    /// <summary>
    /// The last entry in the list is treated as the most recent reason; for example, with reasons
    /// [X, Y] it passes Y. It does nothing when the list is null or empty, or when the maintenance
    /// view is already showing.
    /// </summary>
    private void ShowMaintenanceModeIfNeeded()
    {
      List<IMaintenanceModeReason> maintenanceModeReasons = ApplicationState.Instance.GetMaintenanceModeReasons();
      IMaintenanceModeReason maintenanceModeReason = ((maintenanceModeReasons != null && maintenanceModeReasons.Any()) ? maintenanceModeReasons.Last() : null);

      if (maintenanceModeReason != null)
      {
        IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
        if (viewService != null && !viewService.IsMaintenanceViewShowing())
        {
          HandleOnAddMaintenanceModeReason(maintenanceModeReason);
        }
      }
    }

    /// <summary>
    /// All four callbacks are skipped when IEnvironmentNotificationService is not registered.
    /// </summary>
    private void RegisterEnvironmentServiceCallbacks()
    {
      IEnvironmentNotificationService environmentService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
      if (environmentService != null)
      {
        environmentService.RegisterCardReaderConnectedCallback(HandleCardReaderConnected);
        environmentService.RegisterCardReaderDisconnectedCallback(HandleCardReaderDisconnected);
        environmentService.RegisterCorruptDbCallback(HandleCorruptDb);
        environmentService.RegisterTamperedCardReaderCallback(HandleTamperedCardReader);
      }
    }

    /// <summary>
    /// False when IResourceBundleService is not registered, so every check here then behaves as if
    /// another application were running.
    /// </summary>
    private bool IsRentalApplicationRunning
    {
      get { return ServiceLocator.Instance.GetService<IResourceBundleService>()?.IsRentalRunning ?? false; }
    }

    private void HandleTamperedCardReader()
    {
      LogHelper.Instance.Log("Tampered Card Reader detected, processing.");

      // We show the maintenance view from here even if the rental application isn't running to handle the case when we shut down the device service
      // after the maintenance mode reason is added because we present the maintenance view from the 
      // ApplicationState.ApplicationState.OnAddMaintenanceModeReason callback.
      ApplicationState.Instance.AddMaintenanceModeReason(MaintenanceModeSource.CardReader, "0099CDRR");
    }

    /// <summary>
    /// Uses the IntegrityCheck source, which is separate from CardReader. The card reader reconnect
    /// path, which removes only CardReader reasons, therefore does not clear it.
    /// </summary>
    private void HandleCorruptDb()
    {
      LogHelper.Instance.Log("Corrupt Db detected, processing.");
      ApplicationState.Instance.AddMaintenanceModeReason(MaintenanceModeSource.IntegrityCheck, "SOFT-FILE01");
    }

    /// <summary>
    /// The message depends on the previous track data service type; for any other type str stays
    /// null and the log text starts at the space. Checks run in order: please-wait on swipe_view,
    /// then maintenance mode, then only a log. Only device-service disconnects are counted in EMV
    /// reader health.
    /// </summary>
    private void HandleCardReaderDisconnected(ITrackDataService previousTrackDataService)
    {
      string str = null;

      if (previousTrackDataService is IDeviceServiceTrackDataService)
      {
        str = "The Device Service card reader was disconnected.";
        ServiceLocator.Instance.GetService<IEMVReaderHealth>()?.TrackCardReaderDisconnects();
      }
      else if (previousTrackDataService is IClassicTrackDataService)
      {
        str = "The USB card reader was disconnected.";
      }

      if (CanEnterPleaseWaitViewBecauseOfDisconnectedCardReader())
      {
        CheckoutFunctions.ShowPleaseWaitBecauseOfDisconnectedCardReader();
      }
      else if (CanEnterMaintenanceMode())
      {
        LogHelper.Instance.Log(str + " Attempting to enter maintenance mode.");

        // v1.6 - If we are at browse_view or beyond we are going to enter maintenance mode all we can so that maintenance mode will be there waiting for us when the session is restarted
        EnterMaintenanceModeBecauseOfDisconnectedCardReader();
      }
      else
      {
        LogHelper.Instance.Log(str + " Unable to enter maintenance mode.");
      }
    }

    /// <summary>
    /// Besides adding the reason, this suspends the idle timer and starts the disconnect alert
    /// timer.
    /// </summary>
    public void EnterMaintenanceModeBecauseOfDisconnectedCardReader()
    {
      AddCardReaderMaintenanceModeReason("0072CDRR");
    }

    /// <summary>
    /// The helper is flagged and the kiosk alert sent only on the first call, while the flag is
    /// still false. The reason is added on every call, including when no helper is registered.
    /// </summary>
    public void EnterMaintenanceModeBecauseOfTamperedCardReader()
    {
      IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
      if (deviceServiceClientHelper != null && !deviceServiceClientHelper.IsCardReaderTampered)
      {
        deviceServiceClientHelper.IsCardReaderTampered = true;
        deviceServiceClientHelper.SendTamperedCardReaderKioskAlertMessage();
      }
      AddCardReaderMaintenanceModeReason("0099CDRR");
    }

    /// <summary>
    /// The session is restarted before the alert is sent. The timestamp uses the yyyyMMddHHmm
    /// format, and a missing store leaves the kiosk id empty in the message.
    /// </summary>
    public void HandleUnremovedChipInCardReader()
    {
      ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession("Chip not removed from Card Reader", true);
      string dateTimeNow = DateTime.Now.ToString("yyyyMMddHHmm");
      Store store = ServiceLocator.Instance.GetService<IDataService>()?.GetStore();
      ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendAlert("HardwareError", string.Format("KioskID: {0} Credit Card Reader Error &#150; Card Not Removed from Credit Card Reader", store?.StoreId), dateTimeNow + " - Credit Card Reader Card Not Removed.", null, null, "CardNotRemovedFromReader, 0100CDRR");
      LogHelper.Instance.LogTo("CardReaderLog", "Card Reader chip card not removed , Alert Sent");
    }

    /// <summary>
    /// Reuses the named timer when it already exists, so the interval is fixed when the timer is
    /// first created. That interval is 90000 if the previous track data service was the device
    /// service, otherwise 10000, passed as both timer arguments. The callback stops the timer when
    /// it fires. It then sends the alert only if some CardReader reason is still present.
    /// </summary>
    private ITimer CreateDisconnectedCardReaderTimer()
    {
      bool previousTrackDataServiceWasDeviceServiceTrackDataService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>()?.PreviousTrackDataServiceWasDeviceServiceTrackDataService ?? false;
      int num = previousTrackDataServiceWasDeviceServiceTrackDataService ? 90000 : 10000;
      ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
      ITimer timer = timerService?.GetTimer("disconnected_usb_card_reader_timer");
      if (timer == null)
      {
        timer = timerService?.CreateTimer("disconnected_usb_card_reader_timer", num, num, state =>
        {
          ITimer timer2 = timerService?.GetTimer("disconnected_usb_card_reader_timer");
          if (timer2 != null)
          {
            timer2.Stop();
          }

          LogHelper.Instance.Log("> disconnected_usb_card_reader_timer executing");

          List<IMaintenanceModeReason> maintenanceModeReasons = ServiceLocator.Instance.GetService<IApplicationState>()?.GetMaintenanceModeReasons();
          // A missing IApplicationState yields null, which ?? true treats as a card reader reason
          // being present, so the alert is sent.
          bool cardReaderReasonIsInMaintenanceMode = maintenanceModeReasons?.Any(x => x.Source == MaintenanceModeSource.CardReader) ?? true;
          if (cardReaderReasonIsInMaintenanceMode)
          {
            string dateTimeNow = DateTime.Now.ToString("yyyyMMddHHmm");
            Store store = ServiceLocator.Instance.GetService<IDataService>()?.GetStore();
            ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendAlert("HardwareError", string.Format("KioskID: {0} Credit Card Reader Communications Error &#150; Machine Down", store?.StoreId), dateTimeNow + " - Machine in maintenance mode.", null, null, "mm:USBCardReaderOffline, 0072CDRR");
            LogHelper.Instance.LogTo("CardReaderLog", "Card Reader Disconnected, Alert Sent");
          }
          else
          {
            LogHelper.Instance.LogTo("CardReaderLog", "Card Reader Disconnected, Replug Event Occured Within Threshold, Alert Not Sent");
          }
        });
      }
      return timer;
    }

    /// <summary>
    /// The work runs on the UI task scheduler and Wait blocks the caller until it finishes. Without
    /// a scheduler nothing happens, not even removing the reason. A pending please-wait is popped,
    /// or a zero-touch read is started on start_view; both return early and keep the disconnect
    /// reason. Only the disconnect code is removed, never the tamper code.
    /// </summary>
    private void HandleCardReaderConnected()
    {
      if (ViewService?.UITaskScheduler != null)
      {
        Task.Factory.StartNew(
          () =>
          {
            if (IsRentalApplicationRunning)
            {
              if (Session.Session.Instance?.WaitingForCardReaderConnection ?? false)
              {
                LogHelper.Instance.Log("Done waiting for card reader connection.  Popping please_wait_view");
                CheckoutFunctions.PopPleaseWaitViewBecauseCardReaderReconnected();
                return;
              }
            }

            // A missing configuration gives null, which GetValueOrDefault treats as false.
            bool? zeroTouchEnabled = ServiceLocator.Instance?.GetService<IConfiguration>()?.ZeroTouchEnabled;
            if (zeroTouchEnabled.GetValueOrDefault())
            {
              if (OrchestrationService.PeekView() == "start_view")
              {
                LogHelper.Instance.Log("Done waiting for card reader connection.  Starting zero touch card read on start_view");
                StartViewController.OnCardReaderConnected();
                return;
              }
            }

            ApplicationState.Instance.RemoveMaintenanceModeReason(MaintenanceModeSource.CardReader, "0072CDRR");
          }, CancellationToken.None,
          TaskCreationOptions.None,
          ViewService.UITaskScheduler).Wait();
      }
    }

    /// <summary>
    /// True only when the rental app is running and swipe_view is on top.
    /// </summary>
    private bool CanEnterPleaseWaitViewBecauseOfDisconnectedCardReader()
    {
      bool result = false;
      if (IsRentalApplicationRunning && ViewService.Peek() == "swipe_view")
      {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Not running gives false. Running with a registered track data service or no environment
    /// service gives true. With a previous device service and shutdown info, it is false only for a
    /// DeviceConnection shutdown off swipe_view. With no shutdown info, it is false off swipe_view.
    /// With a previous classic service, it is true only if the last card read failed. Any other
    /// case gives true. For example, a DeviceConnection shutdown while browsing gives false.
    /// </summary>
    private bool CanEnterMaintenanceMode()
    {
      bool result = true;
      string reason = "No reason not to enter maintenance mode";

      if (IsRentalApplicationRunning)
      {
        IEnvironmentNotificationService environmentNotificationService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
        if (environmentNotificationService != null)
        {
          if (!environmentNotificationService.IsTrackDataServiceRegistered)
          {
            bool currentViewIsSwipeView = ViewService?.Peek() == "swipe_view";
            if (environmentNotificationService.PreviousTrackDataServiceWasDeviceServiceTrackDataService)
            {
              IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
              if (deviceServiceClientHelper?.DeviceServiceShutDownInfo != null)
              {
                reason = string.Format("Device Service was shut down for reason {0}", deviceServiceClientHelper?.DeviceServiceShutDownInfo?.ShutDownReason);
                if ((deviceServiceClientHelper?.DeviceServiceShutDownInfo?.ShutDownReason == ShutDownReason.DeviceConnection) && !currentViewIsSwipeView)
                {
                  result = false;
                  reason += " and current view is not swipe_view";
                }
              }
              else
              {
                reason = "Device Service card reader not connected";
                if (!currentViewIsSwipeView)
                {
                  result = false;
                  reason += " and current view is not swipe_view";
                }
              }
            }
            else if (environmentNotificationService.PreviousTrackDataServiceWasClassicTrackDataService)
            {
              bool lastCardReadAttemptSuccess = Session.Session.Instance?.LastCardReadAttemptSuccess ?? false;
              result = !lastCardReadAttemptSuccess;
              reason = string.Format("ClassicTrackDataService last card read attempt success = {0}", lastCardReadAttemptSuccess);
            }
          }
        }
      }
      else
      {
        result = false;
        IManifestInfo manifestInfo = null;
        ServiceLocator.Instance.GetService<IResourceBundleService>()?.GetManifest(out manifestInfo);
        reason = string.Format("Rental Application is not running.  Current application: {0}", manifestInfo?.ProductName);
      }

      LogHelper.Instance.Log(string.Format("CanEnterMaintenanceMode = {0}   Reason: {1}", result, reason));
      return result;
    }

    /// <summary>
    /// True when no view service is registered. False when the top view is the maintenance view or
    /// maintenance_sync_view, when swipe_view is anywhere on the stack, or when a return flow is in
    /// progress.
    /// </summary>
    private bool CanForceStartOfNewRentalSession()
    {
      bool result = true;

      IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
      if (viewService != null)
      {
        // Version 1.3 - Ignore the tts event if we are currently in maintenance mode
        if (viewService.Peek() != viewService.GetMaintenanceViewName() &&
            viewService.Peek() != "maintenance_sync_view")
        {
          // Version 1.1 - Restart the session only if we are not in the swipe view.  For now, the session is only valid in swipe view.
          bool showingMaintenanceView = viewService.Stack.Any(x => x?.ViewFrame?.ViewName == "swipe_view");
          if (!showingMaintenanceView && !(Session.Session.Instance?.BrowseState?.InReturnFlow ?? false))
          {
            result = true;
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = false;
        }
      }
      return result;
    }

    /// <summary>
    /// The ADA flag follows the connection state only while a session with browse state exists. On
    /// connect, a restart happens only when the product is "Rental Application" and
    /// CanForceStartOfNewRentalSession agrees. A disconnect skips the product check. Both paths
    /// pass false so the connected state is not cleared.
    /// </summary>
    private void HandleTextToSpeechAudioDeviceConnectionChanged(ITextToSpeechService textToSpeachService, bool isConnected)
    {
      // Set the ADA Access property.
      if (Session.Session.Instance != null && Session.Session.Instance.BrowseState != null)
      {
        ApplicationState.Instance.IsADAAccessible = isConnected;
      }

      // We are connected to an audio device
      if (isConnected)
      {
        IManifestInfo manifestInfo;
        KioskEngine.Environment.ResourceBundleService.Instance.GetManifest(out manifestInfo);
        var viewName = KioskEngine.Environment.ResourceBundleService.Instance.Filter["view_name"];
        if (manifestInfo?.ProductName != "Rental Application")
        {
          LogHelper.Instance.Log(string.Format("TTS((> TextToSpeechService.AudioDeviceConnected Not in Rental Application. Currently {0}", manifestInfo?.ProductName));
        }
        else if (CanForceStartOfNewRentalSession())
        {
          LogHelper.Instance.Log("TTS((> Restarting session due to headphones being connected.");
          CloseOpenSessionAndStartNewRentalSession("TTS Audio Device connected", false);
        }
      }
      else
      {
        if (CanForceStartOfNewRentalSession())
        {
          CloseOpenSessionAndStartNewRentalSession("TTS Audio Device disconnected", false);
        }
      }
    }

    /// <summary>
    /// Each new cart gets the change handler and is processed once right away, so the macros match
    /// the cart's starting contents.
    /// </summary>
    private void RegisterTTSWithRentalShoppingCartService()
    {
      IRentalShoppingCartService cartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
      cartService.OnRentalShoppingCartAdded += rentalShoppingCart =>
      {
        if (rentalShoppingCart != null)
        {
          rentalShoppingCart.OnChange += RespondToRentalShoppingCartChange;
          RespondToRentalShoppingCartChange(rentalShoppingCart);
        }
      };
    }

    /// <summary>
    /// Writes Name and Action macros for slots 1 through MaximumCapacity. Slots without an item get
    /// a null name and an empty action, which clears earlier values. For example, with capacity 4
    /// and one title, slot 1 is filled and slots 2 to 4 are cleared, NumberOfTitlesInCart becomes
    /// "1" and plurality "Title". An empty cart gives an empty count and "Titles".
    /// </summary>
    private void RespondToRentalShoppingCartChange(IRentalShoppingCart rentalShoppingCart)
    {
      IDataService dataService = ServiceLocator.Instance.GetService(typeof(IDataService)) as IDataService;
      ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();

      if (textToSpeechService.TTSEnabled)
      {
        // Enumerate over titles in cart
        IList<IRentalShoppingCartTitleItem> titles = rentalShoppingCart.TitleItems ?? new List<IRentalShoppingCartTitleItem>();
        for (int i = 1; i <= rentalShoppingCart.MaximumCapacity; i++)
        {
          // Get all necessary information on a cart title (e.g. Action, Title)
          string longName = null;
          IRentalShoppingCartTitleItem shoppingCartTitleItem = i <= titles.Count ? titles[i - 1] : null;
          if (shoppingCartTitleItem != null)
          {
            IKioskProduct product;
            dataService.GetProduct(shoppingCartTitleItem.ProductId, true, out product);
            // Products that are not ITitleProduct, or are not found, leave the name null.
            if (product != null && product is ITitleProduct)
            {
              longName = ((ITitleProduct)product).LongName;
            }
          }

          SetAndLogMacroValue(macroService, String.Format("TTS:CartTitle_{0}_Name", i), longName);
          SetAndLogMacroValue(macroService, String.Format("TTS:CartTitle_{0}_Action", i), shoppingCartTitleItem != null ? shoppingCartTitleItem.Action.ToString() : String.Empty);
        }

        // Set macro values that will support the general message that's read at the beginning of the TTS.
        macroService[@"TTS:NumberOfTitlesInCart"] = titles.Count > 0 ? titles.Count.ToString() : string.Empty;
        macroService[@"TTS:CartTitlePlurality"] = titles.Count == 1 ? "Title" : "Titles";

        // Recite C360 text
        textToSpeechService.TTSRepeatSequence();
      }
    }

    /// <summary>
    /// Logs "empty" for a null or empty value but stores the value as given, so a null stays null
    /// in the macro.
    /// </summary>
    private void SetAndLogMacroValue(IMacroService macroService, string macroName, string macroValue)
    {
      LogHelper.Instance.Log(string.Format("{0} = {1}", macroName, string.IsNullOrEmpty(macroValue) ? "empty" : macroValue));
      macroService[macroName] = macroValue;
    }

    /// <summary>
    /// The reason is added first, which fires the add callback that shows the maintenance view.
    /// Then the "idle_timer" idle timer is suspended and the disconnect timer started. The timer
    /// starts for the tamper code as well, and it alerts while any CardReader reason remains.
    /// </summary>
    private void AddCardReaderMaintenanceModeReason(string reason)
    {
      ApplicationState.Instance.AddMaintenanceModeReason(MaintenanceModeSource.CardReader, reason);

      //v1.6 make sure we do not kick out of maintenance mode after idle time
      IIdleTimerService idleTimerService = ServiceLocator.Instance.GetService<IIdleTimerService>();
      IIdleTimer idleTimer = idleTimerService?.GetIdleTimer("idle_timer");
      idleTimer?.Suspend();

      // v1.87 - Start timer to see if card reader gets reconnected
      ITimer timer = CreateDisconnectedCardReaderTimer();
      if (timer != null)
      {
        timer.Start();
      }
    }
  }
}
