/*
 * Watches for a kiosk view that stays without activity too long. PostActivity records the current
 * view and event details, then rearms a one-shot timer. If the timer fires, NoActivity reports an
 * inactivity event and logs callback and Lua state. Depending on the healing type, it then
 * restarts the rental session or shuts the application down, and it sends an alert. The next
 * PostActivity after a healing attempt reports a heal event and clears the related id that links
 * the inactivity, attempt and heal events. Each public entry and the timer callback take one write
 * lock with a timeout, and each skips its work if the lock isn't acquired.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskEvents;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Model.Transactions;
using Brarito.Rental.Services.Configuration;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.KioskHealth
{
    public class ViewHealth : IViewHealth, IKioskHealthItem
    {
        #region PrivateProperties

        private IKioskEventService _kioskEvents;
        private IResourceBundleService _resourceBundleService;
        private IViewService _viewService;
        /// <summary>
        /// With NoRecursion, a thread that already holds the write lock and asks for it again gets
        /// a LockRecursionException. For that reason the Internal* methods and the helpers called
        /// under the lock never take it.
        /// </summary>
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Milliseconds; each lock attempt gives up after 5 seconds and logs an error.
        /// </summary>
        private int _lockTimeout = 5000;

        private bool _viewActive;
        private bool _viewReporting;
        private int _viewHealingType;
        /// <summary>
        /// Seconds of inactivity allowed before NoActivity fires in normal mode; the next field is
        /// the value used in ABE mode.
        /// </summary>
        public int _viewInActivity;
        public int _viewInActivtiyABEMode;

        private string _viewName;
        private string _viewEventType;
        private string _viewEventValue;
        private string _sessionId;

        private Timer _noActivityTimer;
        /// <summary>
        /// Set when a healing attempt is made, and consumed by the next PostActivity, which reports
        /// the heal.
        /// </summary>
        private bool _resetOccurred = false;
        /// <summary>
        /// Links the events of one stuck-view episode. It is set by the first reported inactivity
        /// event and cleared by Reset.
        /// </summary>
        private Guid? _relatedId = null;

        #endregion PrivateProperties

        #region Constructor

        public ViewHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
            if (_noActivityTimer == null)
            {
                // Create the timer
                _noActivityTimer = new Timer((o) =>
                {
                    NoActivity();
                });
            }
            // Both services are resolved only once, here. If either is unavailable, the properties
            // below treat that as rental not running and as an empty view name.
            _resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            _viewService = ServiceLocator.Instance.GetService<IViewService>();
        }

        #endregion Constructor

        #region Public Methods

        public void Start()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("ViewHealth.Start", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.Start - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void Stop()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("ViewHealth.Stop", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                InternalStop();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.Stop - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock, so Restart can run stop and start under a single write lock without a
        /// recursion exception.
        /// </summary>
        private void InternalStart()
        {
            try
            {
                ReadConfiguration();

                if (!_viewActive)
                {
                    LogHelper.Instance.Log($"ViewHealth is not active");
                    return;
                }

                LogHelper.Instance.Log($"ViewHealth.InternalStart");

                // Only clears heal state. The timer is not armed here; it is first armed by the
                // next PostActivity.
                Reset();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.InternalStart - exception occurred", ex);
            }
        }

        private void InternalStop()
        {
            try
            {
                LogHelper.Instance.Log($"ViewHealth.InternalStop");

                // Only disarms the timer and leaves the flags set, so a later PostActivity rearms
                // it if the view check is still active.
                StopTimer();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.InternalStop - exception occurred", ex);
            }
        }

        public void Restart()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("ViewHealth.Restart", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                LogHelper.Instance.Log($"ViewHealth.ReStart");

                InternalStop();
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.Restart - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Records the current view and restarts the inactivity timer.
        /// </summary>
        public void PostActivity(string viewEventType = "", string viewEventValue = "", string sessionId = "")
        {
            // When the feature is inactive, the timer is disarmed and the method returns without
            // taking the lock.
            if (!_viewActive)
            {
                //make sure the timer is off.
                StopTimer();
                return;
            }

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("ViewHealth.PostActivity", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                _viewName = CurrentViewName;
                _viewEventType = viewEventType;
                _viewEventValue = viewEventValue;
                _sessionId = sessionId;

                LogHelper.Instance.Log($"ViewHealth.PostActivity ViewName: {_viewName} ViewHealingType: {_viewHealingType} ViewEventType: {_viewEventType} ViewEventValue: {_viewEventValue} SessionId: {_sessionId}");

                // Stopping and then starting rearms the timer for a full interval from now. If
                // CanStartTimer refuses, for example on the start screen, the timer stays off.
                StopTimer();
                StartTimer();

                // Activity after a healing attempt counts as recovery. A heal event is reported
                // under the episode's related id, then Reset ensures the next inactivity starts a
                // new episode.
                if (_resetOccurred)
                {
                    if (_viewReporting)
                        _kioskEvents.AddEvent(KioskEvent.NewEvent(
                            (int)KioskEventTypes.KioskHealth,
                            (int)KioskEventSubTypes.KioskHealth_ViewHeal,
                            true,
                            relatedId: _relatedId));

                    Reset();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.PostActivity - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The timer may run only when the feature is active, rental is running, and the kiosk is
        /// not on the start screen, in maintenance mode or on the maintenance sync view.
        /// </summary>
        private bool CanStartTimer()
        {
            if (!_viewActive) return false;
            if (!IsRentalRunning) return false;
            if (IsOnStartScreen) return false;
            if (IsInMaintenanceMode) return false;
            if (IsOnMaintenanceSync) return false;

            return true;
        }

        private void StartTimer()
        {
            if (CanStartTimer())
            {
                LogHelper.Instance.Log($"ViewHealth.StartTimer - started");
                // One-shot timer: the due time is in milliseconds and the period is infinite. For
                // example, 120 seconds gives 120000 ms; 0 fires immediately.
                _noActivityTimer.Change(InActivitySeconds * 1000, Timeout.Infinite);
                return;
            }

            LogHelper.Instance.Log($"ViewHealth.StartTimer - not started");
        }

        private void StopTimer()
        {
            _noActivityTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }


        #endregion Public Methods

        #region Private Methods
        private int InActivitySeconds
        {
            get
            {
                // The mode is checked on every read. The NoActivity log and payload therefore use
                // the mode at firing time, which can differ from the interval that was armed.
                if (!IsInABEMode)
                    return _viewInActivity;
                return _viewInActivtiyABEMode;
            }
        }


        private void NoActivity()
        {
            if (!_viewActive)
            {
                //make sure the timer is off.
                StopTimer();
                return;
            }

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("ViewHealth.NoActivity", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                // The timer does not rearm itself, so NoActivity runs once per arming until the
                // next PostActivity.
                LogHelper.Instance.Log($"ViewHealth.NoActivity - Kiosk view {_viewName} has been inactive for {InActivitySeconds} seconds ");

                KioskEvent kioskEvent = null;
                if (_viewReporting)
                {
                    var data = new { inActivitySeconds = InActivitySeconds, viewName = _viewName, viewEventType = _viewEventType, viewEventValue = _viewEventValue, sessionId = _sessionId }.ToJson();
                    kioskEvent = KioskEvent.NewEvent(
                        (int)KioskEventTypes.KioskHealth,
                        (int)KioskEventSubTypes.KioskHealth_ViewInActivity,
                        true,
                        data: data);

                    // The first inactivity event of an episode uses its own Id as the related id,
                    // and later events reuse it until Reset.
                    if (!_relatedId.HasValue)
                    {
                        _relatedId = kioskEvent.Id;
                        kioskEvent.RelatedId = _relatedId;
                    }

                    kioskEvent.RelatedId = _relatedId;
                    _kioskEvents.AddEvent(kioskEvent);
                }

				// Log callback.
				var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
				callbackService?.LogCallbackTracking();
				
				// Log if there are in progress Lua functions
				var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
				kernelService?.LogLuaFunctions();

                Action action = null;
                // Type 1 restarts the rental session and type 2 shuts the application down. Any
                // other positive value still marks a reset and reports an attempt, but takes no
                // action, and 0 or less does nothing.
                if (_viewHealingType > 0)
                {
                    _resetOccurred = true;
                    LogHelper.Instance.Log($"ViewHealth.CorrectProblem - Attemping to heal stuck view with type {_viewHealingType}");

                    if (_viewReporting)
                    {
                        var correctionKioskEvent = KioskEvent.NewEvent(
                         (int)KioskEventTypes.KioskHealth,
                         (int)KioskEventSubTypes.KioskHealth_ViewHealAttempt,
                         true,
                         relatedId: _relatedId);
                        _kioskEvents.AddEvent(correctionKioskEvent);
                    }

                    if (_viewHealingType == 1)
                    {
                        var eng = ServiceLocator.Instance.GetService<IEngineApplication>();
                        // Runs on a separate task and is handed to ThreadSafeHostUpdate, so the
                        // session restart does not run on the timer thread while the lock is held.
                        Task.Run(() =>
                        {
                            eng.ThreadSafeHostUpdate(() =>
                            {
                                var braritoRental = ServiceLocator.Instance.GetService<IBraritoRental>();
                                braritoRental?.CloseOpenSessionAndStartNewRentalSession("ViewHealth::CorrectProblem - stuck on single screen too long.", true);
                            });
                        });
                    }
                    else if (_viewHealingType == 2)
                    {
                        // Shutdown is not run here. It is passed to SendAlert when there is an
                        // inactivity event, and otherwise invoked directly below.
                        action = Shutdown;
                    }
                }

                if (kioskEvent != null)
                {
                    // If SendAlert returns early because the health or store service is missing,
                    // the shutdown action is never invoked.
                    SendAlert(kioskEvent, action);
                }
                else
                {
                    action?.Invoke();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ViewHealth.NoActivity - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private void SendAlert(KioskEvent kioskEvent, Action action = null)
        {
            var healthServices = ServiceLocator.Instance.GetService<Model.Health.IHealthServices>();
            if (healthServices == null)
                return;

            var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
            if (storeManager == null)
                return;

            // Sends the inactivity JSON as the alert data along with the optional action; the
            // meaning of the other arguments lies in IHealthServices.
            healthServices.SendAlert(
                storeManager.KioskId.ToString(),
                "ApplicationCrash",
                "ViewTimeout",
                kioskEvent.Data,
                DateTime.Now,
                null,
                action,
                true);
        }

        private void Shutdown()
        {
            LogHelper.Instance.Log($"ViewHealth.Shutdown - ShutDownEngine");

            // Stops the kiosk event service before the application exits.
            _kioskEvents.Stop();

            // Forces the process to exit about 15 seconds later, whether or not Application.Exit
            // has ended it. The AutoResetEvent is never signalled, so each WaitOne simply waits
            // out its timeout.
            Task.Run(() =>
            {
                AutoResetEvent waitEvent = new AutoResetEvent(false);
                waitEvent.WaitOne(14000);

                LogHelper.Instance.Log($"ViewHealth.Shutdown - ShutDownEngine Environment.Exit -FORCED");

                waitEvent.WaitOne(1000);
                Environment.Exit(0);
            });

            System.Windows.Forms.Application.Exit();
        }

        private bool IsOnStartScreen
        {
            get
            {
                bool isOnStartScreen = false;
                if (_viewService != null)
                {
                    isOnStartScreen = _viewService.Peek() == _viewService.GetStartOverViewName();
                }
                // True only when rental is running and the current view equals the start-over view
                // name; without a view service it is false.
                return this.IsRentalRunning && isOnStartScreen;
            }
        }

        private bool IsInMaintenanceMode
        {
            get
            {
                var app = ServiceLocator.Instance.GetService<IApplicationState>();
                return app?.IsInMaintenanceMode ?? false;
            }
        }

        private bool IsOnMaintenanceSync
        {
            get
            {
                // With no view service, null never equals the literal, so the result is false.
                return _viewService?.Peek() == "maintenance_sync_view";
            }
        }

        private string CurrentViewName
        {
            get
            {
                if (_viewService != null)
                    return _viewService.Peek();
                return string.Empty;
            }
        }

        private bool IsRentalRunning
        {
            get
            {
                bool isRentalRunning = false;
                if (_resourceBundleService != null)
                {
                    isRentalRunning = _resourceBundleService.IsRentalRunning;
                }
                return isRentalRunning;
            }
        }

        private bool IsInABEMode
        {
            get
            {
                var app = ServiceLocator.Instance.GetService<IApplicationState>();
                return app?.IsABEOn ?? false;
            }
        }

        #endregion Private Methods

        #region Housekeeping methods
        /// <summary>
        /// Called on start and after a heal is reported, so a new episode gets a fresh related id.
        /// </summary>
        private void Reset()
        {
            _resetOccurred = false;
            _relatedId = null;
        }

        /// <summary>
        /// Reads the KioskConfiguration.
        /// </summary>
        private void ReadConfiguration()
        {
            // Values are taken without range checks; both inactivity values are in seconds and are
            // multiplied by 1000 when the timer is armed.
            var kioskHealthConfiguration = Configuration.Configuration.Instance.Current.KioskHealth;
            _viewActive = kioskHealthConfiguration.ViewActive;
            _viewReporting = kioskHealthConfiguration.ViewReporting;
            _viewHealingType = kioskHealthConfiguration.ViewHealingType;
            _viewInActivity = kioskHealthConfiguration.ViewInActivity;
            _viewInActivtiyABEMode = kioskHealthConfiguration.ViewInActivityABEMode;

            LogHelper.Instance.Log("ViewHealth Active {0}", _viewActive);
            LogHelper.Instance.Log("ViewHealth Reporting {0}", _viewReporting);
            LogHelper.Instance.Log("ViewHealth Healing Type {0}", _viewHealingType);
            LogHelper.Instance.Log("ViewHealth Inactivity {0}", _viewInActivity);
            LogHelper.Instance.Log("ViewHealth InactivityABEMode {0}", _viewInActivtiyABEMode);
        }
        #endregion
    }
}
