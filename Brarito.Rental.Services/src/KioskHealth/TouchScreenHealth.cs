/*
 * Detects a touch screen that has gone quiet while the kiosk sits on its start screen during a
 * daily time window, and asks the hardware service to reset the touch screen controller. A
 * one-minute timer calls NoActivity, which compares the time since _inActiveFrom with the
 * configured minutes. User input arrives through PostActivity, which moves that mark and, after a
 * reset, reports recovery. Start, Stop, Restart, PostActivity and the timer callback share one
 * write lock with a 5000 ms timeout, so ticks and touches never change state at the same time.
 */
namespace Brarito.Rental.Services.KioskHealth
{
    using System;
    using System.Threading;
    using Brarito.Core;
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.ComponentModel.KioskServices;
    using Brarito.Rental.Model.Health;
    using Brarito.Rental.Model.KioskEvents;
    using KioskEvent = Brarito.Rental.Model.KioskEvent;
    using Brarito.Rental.Model.KioskHealth;
    using Brarito.Rental.Services.Configuration;

    public class TouchScreenHealth : ITouchScreenHealth
    {
        #region Fields

        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private int _lockTimeout = 5000;

        private IKioskEventService _kioskEvents;
        private IResourceBundleService _resourceBundleService;
        private IViewService _viewService;

        private bool _touchScreenActive = false;
        private bool _touchScreenReporting = false;
        private bool _touchScreenHealing = false;
        public TimeSpan _touchScreenStartCheck;
        public TimeSpan _touchScreenEndCheck;
        /// <summary>
        /// Minutes of no touch, within the window and on the start screen, before a reset is
        /// attempted.
        /// </summary>
        public int _touchScreenInActivity;
        /// <summary>
        /// Every Nth contiguous reset raises an alert; 0 or less turns alerts off.
        /// </summary>
        private int _resetsBeforeAlert;
        /// <summary>
        /// Created in the constructor with the single-argument Timer constructor, which leaves it
        /// disarmed until InternalStart calls Change.
        /// </summary>
        private System.Threading.Timer _changeTimer;
        /// <summary>
        /// Start of the current quiet period. It moves on each touch, after each reset attempt, and
        /// on every tick outside the window or away from the start screen.
        /// </summary>
        private DateTime _inActiveFrom;
        /// <summary>
        /// Set by CorrectProblem so that the next touch is reported as recovery; cleared by Reset.
        /// </summary>
        private bool _resetOccurred;
        private Guid? _relatedId;
        /// <summary>
        /// Counts reset attempts since the last touch-driven recovery, Start, or tick outside the
        /// window; it drives the alert interval.
        /// </summary>
        private int _contiguousResetCount;

        #endregion

        #region Constructor

        public TouchScreenHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;

            if (_changeTimer == null)
            {
                // Runs on a thread-pool thread and ignores the timer state argument; all work goes
                // through the lock in NoActivity.
                _changeTimer = new Timer((o) => NoActivity());
            }

            _resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            _viewService = ServiceLocator.Instance.GetService<IViewService>();
        }

        #endregion

        /// <summary>
        /// Start the service
        /// </summary>
        public void Start()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("TouchScreenHealth.Start", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                // The internal methods take no lock themselves. With NoRecursion, the lock taken
                // here must be the only one held while they run.
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.Start - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Stop the service
        /// </summary>
        public void Stop()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("TouchScreenHealth.Stop", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                InternalStop();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.Stop - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Start Internal
        /// </summary>
        private void InternalStart()
        {
            try
            {
                ReadConfiguration();

                if (!_touchScreenActive)
                {
                    LogHelper.Instance.Log("TouchScreenHealth is not active");
                    return;
                }

                LogHelper.Instance.Log("TouchScreenHealth.InternalStart");
                // Clears any earlier episode, and ResetInActiveFrom makes quiet time count from
                // this start rather than from an older mark.
                Reset();
                ResetInActiveFrom();
                // The first tick comes one minute after start, then one every minute. Inactivity
                // is therefore noticed at the first tick at or after the configured minutes; with
                // 10 configured, that is 10 to 11 minutes after the last touch.
                _changeTimer.Change(new TimeSpan(0, 1, 0), new TimeSpan(0, 1, 0));
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.InternalStart - exception occurred", ex);
            }
        }

        /// <summary>
        /// Stop Internal
        /// </summary>
        private void InternalStop()
        {
            try
            {
                LogHelper.Instance.Log("TouchScreenHealth.InternalStop");
                // -1 is Timeout.Infinite for both due time and period, which disarms the timer; a
                // tick already running can still finish.
                _changeTimer.Change(-1, -1);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.InternalStop - exception occurred", ex);
            }
        }

        /// <summary>
        /// Restart the service
        /// </summary>
        public void Restart()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("TouchScreenHealth.Restart", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                LogHelper.Instance.Log("TouchScreenHealth.ReStart");
                // Stop then start under the single lock held here, so configuration is reread and
                // the timer is re-armed from a fresh one-minute due time.
                InternalStop();
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.Restart - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// User activity so reset the inactivity tracking
        /// </summary>
        public void PostActivity()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("TouchScreenHealth.PostActivity", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                LogHelper.Instance.Log("TouchScreenHealth.PostActivity");
                // Every touch pushes the quiet mark forward, so inactivity is always measured from
                // the latest touch.
                ResetInActiveFrom();

                // Recovery is reported once per episode, because Reset clears the flag; _relatedId
                // links it to the inactivity and reset events before it.
                if (_resetOccurred)
                {
                    if (_touchScreenReporting)
                    {
                        _kioskEvents.AddEvent(KioskEvent.NewEvent(eventType: KioskEvent.EventTypes.Hardware,
                                                                  id: KioskEvent.EventIds.TouchScreenReset,
                                                                  success: true,
                                                                  relatedId: _relatedId));
                    }

                    Reset();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.PostActivity - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Now check activity
        /// </summary>
        private void NoActivity()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("TouchScreenHealth.NoActivity", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                DateTime now = DateTime.Now;
                // Start must be earlier than end for any tick to qualify. With the defaults 16:00
                // and 22:00, a tick at 21:59 is checked and one at 22:00 is not. With start 22:00
                // and end 02:00, no time of day satisfies both comparisons.
                if (now.TimeOfDay >= _touchScreenStartCheck &&
                    now.TimeOfDay < _touchScreenEndCheck &&
                    IsOnStartScreen)
                {
                    if (IsInactive)
                    {
                        // Incremented before the alert check, so with an interval of 3 the first
                        // alert goes with the third reset.
                        _contiguousResetCount++;
                        LogHelper.Instance.Log("TouchScreenHealth.NoActivity - Kiosk touch screen has been inactive for {0} minutes between {1} and {2}. There are {3} resets without activity.", _touchScreenInActivity, _touchScreenStartCheck, _touchScreenEndCheck, _contiguousResetCount);

                        if (_touchScreenReporting)
                        {
                            var kioskEvent = KioskEvent.NewEvent(eventType: KioskEvent.EventTypes.Hardware,
                                                                 id: KioskEvent.EventIds.TouchScreenInActivity,
                                                                 success: true,
                                                                 data: new { InActiveFor = _touchScreenInActivity }.ToJson());

                            if (!_relatedId.HasValue)
                            {
                                _relatedId = kioskEvent.Id;
                                kioskEvent.RelatedId = _relatedId;
                            }
                            else
                            {
                                kioskEvent.RelatedId = _relatedId;
                            }

                            _kioskEvents.AddEvent(kioskEvent);

                            // With an interval of 3, alerts go out at counts 3, 6, 9 and so on.
                            // Alerts are sent only when reporting is on, since this check sits
                            // inside that branch.
                            if (_resetsBeforeAlert > 0 && _contiguousResetCount % _resetsBeforeAlert == 0)
                            {
                                SendAlert(kioskEvent);
                            }
                        }

                        // Runs whether or not reporting is on. It moves _inActiveFrom, so the next
                        // reset needs another full inactivity period, not just the next tick.
                        CorrectProblem();
                    }
                }
                else
                {
                    // Quiet time restarts here, so the inactivity period must build up entirely
                    // inside the window while the start screen is shown. _resetOccurred and
                    // _relatedId are left for PostActivity.
                    ResetInActiveFrom();

                    //At this point we are outside of the touch screen start and end or not on the start screen, so reset the contiguous reset count.
                    _contiguousResetCount = 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("TouchScreenHealth.NoActivity - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Sends an alert for the event.
        /// </summary>
        /// <param name="kioskEvent"></param>
        void SendAlert(KioskEvent kioskEvent, Action action = null)
        {
            // Returns without sending when either the health services or the store manager cannot
            // be resolved.
            var healthServices = ServiceLocator.Instance.GetService<IHealthServices>();
            if (healthServices == null)
            {
                return;
            }

            var storeManager = ServiceLocator.Instance.GetService<Rental.Model.IStoreManager>();
            if (storeManager == null)
            {
                return;
            }

            // Sent under the kiosk id, with the inactivity event's JSON data as payload and the
            // given action, which defaults to null.
            healthServices.SendAlert(storeManager.KioskId.ToString(),
                                     "ApplicationCrash",
                                     "TouchScreenInactivity",
                                     kioskEvent.Data, DateTime.Now, null, action, false);
        }

        /// <summary>
        /// Determines if the kiosk is on the start screen.
        /// </summary>
        bool IsOnStartScreen
        {
            get
            {
                bool isRentalRunning = false;
                if (_resourceBundleService != null)
                {
                    isRentalRunning = _resourceBundleService.IsRentalRunning;
                }

                bool isStartScreenOnTop = false;
                if (_viewService != null)
                {
                    // The screen counts as the start screen only when the top of the view stack
                    // matches the start-over view name; without a view service this stays false.
                    isStartScreenOnTop = _viewService.Peek() == _viewService.GetStartOverViewName();
                }

                // Both the rental running and the start screen on top are required for a tick to
                // count.
                return isRentalRunning & isStartScreenOnTop;
            }
        }

        /// <summary>
        /// Call the service to reset the touch screen
        /// </summary>
        private void CorrectProblem()
        {
            // Set before the healing check, so even with healing off the next touch still reports
            // a TouchScreenReset.
            _resetOccurred = true;
            if (_touchScreenHealing)
            {
                LogHelper.Instance.Log("TouchScreenHealth.CorrectProblem - Asking HAL to reset the touchscreen");
                var hardwareSuccess = true;
                string hardwareMessage = string.Empty;
                int? hardwareDuration = null;

                var hal = ServiceLocator.Instance.GetService<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>();
                if (hal == null)
                {
                    LogHelper.Instance.Log("TouchScreenHealth.CorrectProblem - IHardwareService is not available.");
                    hardwareSuccess = false;
                }
                else
                {
                    var startedOn = DateTime.Now;
                    string restoreJobId = null;

                    var errors = hal.ResetTouchScreenController(
                        // Handle the event:
                        (jobIdentity, dateTime, message) => { },
                        // Handle the Status change:
                        (jobIdentity, status) => { LogHelper.Instance.Log($"Message: {status}"); },
                        // Get the generated Job Identity
                        ref restoreJobId);

                    if (errors != null && errors.Count > 0)
                    {
                        hardwareSuccess = false;
                        var firstError = errors[0];
                        hardwareMessage = $"Code: {firstError.Code} Description: {firstError.Description} Details: {firstError.Details}";
                    }

                    // Measured around the reset call with wall-clock time. When the hardware
                    // service is missing, the duration stays null.
                    hardwareDuration = (int)(DateTime.Now - startedOn).TotalMilliseconds;
                }

                if (_touchScreenReporting)
                {
                    var kioskEvent = KioskEvent.NewEvent(eventType: KioskEvent.EventTypes.Hardware,
                                                         id: KioskEvent.EventIds.ResetTouchScreen,
                                                         success: hardwareSuccess,
                                                         duration: hardwareDuration,
                                                         relatedId: _relatedId,
                                                         data: hardwareSuccess ? null : new { Message = hardwareMessage }.ToJson());
                    _kioskEvents.AddEvent(kioskEvent);
                }
            }

            // Runs even when healing is off, so each attempt starts a fresh inactivity period.
            ResetInActiveFrom();
        }

        /// <summary>
        /// Determines if the kiosk has been inactive for the configured number of minutes
        /// </summary>
        private bool IsInactive
        {
            get
            {
                // Example: quiet since 16:00 with 10 configured gives false at 16:09 and true at
                // 16:10. A setting of 0 or less is true on every tick, so each qualifying tick
                // attempts a reset.
                return ((DateTime.Now - _inActiveFrom).TotalMinutes >= _touchScreenInActivity);
            }
        }

        private void ResetInActiveFrom()
        {
            _inActiveFrom = DateTime.Now;
        }

        /// <summary>
        /// Reset
        /// </summary>
        private void Reset()
        {
            // Leaves _inActiveFrom alone; callers move it separately with ResetInActiveFrom.
            _resetOccurred = false;
            _relatedId = null;
            _contiguousResetCount = 0;
        }

        /// <summary>
        /// Read settings from configuration
        /// </summary>
        private void ReadConfiguration()
        {
            var section = Services.Configuration.Configuration.Instance.Current.KioskHealth;
            _touchScreenActive = section.TouchScreenActive;
            _touchScreenReporting = section.TouchScreenReporting;
            _touchScreenHealing = section.TouchScreenHealing;
            // Falls back to 16:00 and 22:00 when the configured strings are null or do not parse.
            _touchScreenStartCheck = GetTimeSpan(section.TouchScreenStartCheck, new TimeSpan(16, 0, 0));
            _touchScreenEndCheck = GetTimeSpan(section.TouchScreenEndCheck, new TimeSpan(22, 0, 0));
            _touchScreenInActivity = section.TouchScreenInActivity;
            _resetsBeforeAlert = section.TouchScreenResetsToAlert;
            LogHelper.Instance.Log("TouchScreenHealth Active {0}", _touchScreenActive);
            LogHelper.Instance.Log("TouchScreenHealth Reporting {0}", _touchScreenReporting);
            LogHelper.Instance.Log("TouchScreenHealth Healing {0}", _touchScreenHealing);
            LogHelper.Instance.Log("TouchScreenHealth StartCheck {0}", _touchScreenStartCheck);
            LogHelper.Instance.Log("TouchScreenHealth EndCheck {0}", _touchScreenEndCheck);
            LogHelper.Instance.Log("TouchScreenHealth Inactivity {0}", _touchScreenInActivity);
        }

        /// <summary>
        /// Returns a timespan
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private TimeSpan GetTimeSpan(string value, TimeSpan defaultValue)
        {
            TimeSpan result;
            // TimeSpan.TryParse reads "16:30" as 16 hours 30 minutes. A bare "16" is read as 16
            // days, which no time of day can reach, so a window using it never passes the start
            // and end check.
            if (value != null &&
                TimeSpan.TryParse(value, out result))
            {
                LogHelper.Instance.Log($"Parsed '{value}' to {result}");
                return result;
            }
            LogHelper.Instance.Log($"failed to parse '{value}' to timespan.  returning default value {defaultValue}");
            return defaultValue;
        }
    }
}
