/*
 * Watches communication activity reported by a kernel extension host and, after enough consecutive
 * quiet reports, asks the hardware service to power-cycle the router. Start reads configuration
 * and registers OnCommunicationUpdate, which sends true to PostActivity and false to NoActivity.
 * Both handlers take the write lock and share the outage fields. NoActivity counts quiet reports,
 * opens an outage with a fresh correlation id, and when CanReset allows it, reports the outage and
 * calls CorrectProblem. PostActivity clears the outage through Reset and, if at least one reset
 * was attempted, reports the recovery.
 */
namespace Brarito.Rental.Services.KioskHealth
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Brarito.Core;
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.Rental.Model.KioskEvents;
    using KioskEvent = Brarito.Rental.Model.KioskEvent;
    using Brarito.Rental.Services.Configuration;

    public class RouterHealth : Rental.Model.KioskHealth.IRouterHealth
    {
        #region Fields

        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Milliseconds passed to TryEnterWriteLock; a handler that cannot get the lock in time
        /// logs an error and drops that report instead of blocking the caller.
        /// </summary>
        private int _lockTimeout = 5000;

        private IKioskEventService _kioskEvents;
        private IResourceBundleService _resourceBundleService;

        /// <summary>
        /// These flags and limits start off or at zero and are filled only by ReadConfiguration, so
        /// both handlers return at once until Start or Restart has run.
        /// </summary>
        private bool _routerActive = false;
        private bool _routerReporting = false;
        private bool _routerHealing = false;
        private int _routerResetRetryMinutes = 0;
        private int _routerResetAfterXMessageFailures = 0;
        private int _routerResetMaxAttempts = 0;

        private DateTime? _lastActive;
        private DateTime? _lastNoActivity;
        private DateTime? _firstNoActivity;
        /// <summary>
        /// _firstNoActivity, _lastReset, _noActivityCount and _resetAttempts describe the current
        /// outage; all of them return to empty in Reset, which PostActivity calls on every report
        /// of traffic.
        /// </summary>
        private DateTime? _lastReset;
        private int _noActivityCount = 0;
        private int _resetAttempts = 0;
        /// <summary>
        /// Set together with _firstNoActivity on the first quiet report and cleared together with
        /// it in Reset, so every event of one outage carries the same id.
        /// </summary>
        private Guid? _relatedId;

        #endregion

        #region Constructor

        public RouterHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
            _resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
        }

        #endregion

        /// <summary>
        /// Start the health for the router
        /// </summary>
        public void Start()
        {
            try
            {
                LogHelper.Instance.Log("RouterHealth.Start");
                ReadConfiguration();
                // The extension is matched by exact name. If it is missing or has no Host, the
                // null-conditional chain skips registration without any error, and no activity
                // reports ever arrive here.
                ServiceLocator.Instance.GetService<IKernelExtensionService>().Extensions.FirstOrDefault(x => x.Name == "Brarito.KioskServices.KernelExtension.KioskServicesHost")?.Host?.RegisterCommunicationActivity(OnCommunicationUpdate);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("RouterHealth.Start - exception occurred", ex);
            }
        }

        /// <summary>
        /// Stop the health for the router
        /// </summary>
        public void Stop()
        {
            LogHelper.Instance.Log("RouterHealth.Stop");
            // Only the flags change; the callback stays registered, but both handlers return
            // immediately while _routerActive is false.
            _routerActive = false;
            _routerReporting = false;
        }

        /// <summary>
        /// Restart the health for the router
        /// </summary>
        public void Restart()
        {
            try
            {
                LogHelper.Instance.Log("RouterHealth.Restart");
                ReadConfiguration();
                // Reloads configuration and then clears the outage state, so an outage in progress
                // starts counting again from zero. The callback is not registered again here.
                Reset();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("RouterHealth.Restart - exception occurred", ex);
            }
        }

        /// <summary>
        /// Gets internet activity
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCommunicationUpdate(object sender, EventArgs args)
        {
            // The sender carries the activity flag and is cast to bool; any other sender type
            // throws InvalidCastException, which this method does not catch.
            if ((bool)sender)
            {
                PostActivity();
            }
            else
            {
                NoActivity();
            }
        }

        /// <summary>
        /// Activity so reset
        /// </summary>
        public void PostActivity()
        {
            // Checked before the lock, so reports that arrive while the router check is inactive
            // never contend for it.
            if (!_routerActive)
            {
                return;
            }

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("RouterHealth.PostActivity", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                LogHelper.Instance.Log("RouterHealth.PostActivity");

                // A reset counts as confirmed only if traffic returns after at least one power
                // cycle. Traffic during a quiet spell that never reached a reset still clears the
                // counters, so a later quiet report starts a new outage.
                if (_resetAttempts > 0)
                {
                    if (_routerReporting)
                    {
                        // Duration runs from the first quiet report to this recovery; for example,
                        // quiet since 10:00 and traffic at 10:12 gives 720000 ms.
                        _kioskEvents.AddEvent(KioskEvent.NewEvent(eventType: KioskEvent.EventTypes.Communications,
                                                                  id: KioskEvent.EventIds.CommunicationReset,
                                                                  success: true,
                                                                  duration: (int)(DateTime.Now - _firstNoActivity.Value).TotalMilliseconds,
                                                                  relatedId: _relatedId,
                                                                  data: new { NoActivityCount = _noActivityCount }.ToJson()));
                    }
                }

                // Runs whether or not an event was sent. It also clears _lastReset and
                // _resetAttempts, so the retry interval and the attempt cap start fresh with the
                // next outage.
                Reset();

                // Must follow Reset, which nulls this field.
                _lastActive = DateTime.Now;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("RouterHealth.PostActivity - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// No Activity so track
        /// </summary>
        public void NoActivity()
        {
            if (!_routerActive)
            {
                return;
            }

            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("RouterHealth.NoActivity", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                // Counted on every quiet report, even when CanReset later refuses, so the
                // threshold is reached by consecutive reports since the last traffic.
                _noActivityCount++;
                _lastNoActivity = DateTime.Now;
                if (!_firstNoActivity.HasValue)
                {
                    _firstNoActivity = DateTime.Now;
                    _relatedId = Guid.NewGuid();
                }
                // Worked example with threshold 3, max attempts 2 and retry 10 minutes, one quiet
                // report per minute from minute 0: the report at minute 2 brings the count to 3
                // and triggers attempt 1. Reports at minutes 3 to 11 fall inside the retry
                // interval. Minute 12 triggers attempt 2, and after that no reset happens until
                // traffic returns and clears the counters.
                if (CanReset)
                {
                    LogHelper.Instance.Log("RouterHealth.NoActivity - Resetting - OfflineFor: {0} minutes, NoActivitycount: {1}, ResetAttempts {2}", (DateTime.Now - _firstNoActivity.Value).TotalMinutes, _noActivityCount, _resetAttempts);

                    if (_routerReporting)
                    {
                        // A detection event is sent before every reset attempt, not only the
                        // first, each with the time elapsed since the outage began.
                        var kioskEvent = KioskEvent.NewEvent(eventType: KioskEvent.EventTypes.Communications,
                                                             id: KioskEvent.EventIds.CommunicationDetected,
                                                             success: true,
                                                             duration: (int)(DateTime.Now - _firstNoActivity.Value).TotalMilliseconds,
                                                             data: new { NoActivityCount = _noActivityCount }.ToJson());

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
                    }

                    // Runs even when reporting is off; whether the hardware is actually touched
                    // depends on _routerHealing.
                    CorrectProblem();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("RouterHealth.NoActivity - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Retrieves whether the rental is running
        /// </summary>
        private bool IsRentalRunning
        {
            get
            {
                bool result = false;
                // Without the resource bundle service the rental counts as not running, which
                // blocks every reset.
                if (_resourceBundleService != null)
                {
                    result = _resourceBundleService.IsRentalRunning;
                }
                return result;
            }
        }

        /// <summary>
        /// Can the router be reset
        /// </summary>
        private bool CanReset
        {
            get
            {
                if (!IsRentalRunning)
                {
                    return false;
                }

                // No reset is attempted while a rental session is in progress, however long the
                // outage has lasted.
                if (OrchestrationService.IsRentalSessionActive())
                {
                    return false;
                }

                // With a threshold of 0 or 1, the first quiet report already passes this check.
                if (_noActivityCount < _routerResetAfterXMessageFailures)
                {
                    return false;
                }

                // With a maximum of 0, no reset ever happens.
                if (_resetAttempts >= _routerResetMaxAttempts)
                {
                    return false;
                }

                if (_lastReset.HasValue)
                {
                    // Measured from the previous reset in this outage; the first reset of an
                    // outage has no _lastReset and skips this wait.
                    if ((DateTime.Now - _lastReset.Value).TotalMinutes < _routerResetRetryMinutes)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Call the service to reset the router
        /// </summary>
        private void CorrectProblem()
        {
            // The attempt is counted and timed before the healing check, so the cap and retry
            // interval apply even with healing off. PostActivity then still reports a
            // CommunicationReset for the outage.
            _resetAttempts++;
            _lastReset = DateTime.Now;

            if (_routerHealing)
            {
                LogHelper.Instance.Log("RouterHealth.CorrectProblem - Asking HAL to reset the router");
                var hardwareSuccess = true;
                string hardwareMessage = String.Empty;
                int? hardwareDuration = null;
                var hardwareSupported = true;

                var hal = ServiceLocator.Instance.GetService<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>();
                if (hal == null)
                {
                    hardwareMessage = String.Format("RouterHealth.CorrectProblem - IHardwareService is not available.");
                    LogHelper.Instance.Log(hardwareMessage);
                    hardwareSuccess = false;
                }
                else
                {
                    // When the hardware does not support a router reset, no power cycle is made,
                    // hardwareSuccess stays true and the event carries Supported = false.
                    hardwareSupported = SupportsRouterReset(hal);
                    if (hardwareSupported)
                    {
                        string recoveryJobId = null;

                        Stopwatch timer = new Stopwatch();
                        timer.Start();

                        // The stopwatch measures how long this call takes to return. The job id
                        // comes back through the ref parameter.
                        var errors = hal.PowerCycleRouter(
                            // Handle the event:
                            (jobIdentity, dateTime, message) => { },
                            // Handle the Status change:
                            (jobIdentity, status) => { LogHelper.Instance.Log($"Message: {status}"); },
                            // Get the generated Job Identity
                            ref recoveryJobId);

                        timer.Stop();
                        hardwareDuration = (int)timer.ElapsedMilliseconds;

                        // Only the first error's code, description and details go into the event
                        // message.
                        if (errors != null && errors.Any())
                        {
                            hardwareSuccess = false;
                            var firstError = errors[0];
                            hardwareMessage = $"Code: {firstError.Code} Description: {firstError.Description} Details: {firstError.Details}";
                        }
                    }
                }

                if (_routerReporting)
                {
                    _kioskEvents.AddEvent(KioskEvent.NewEvent(eventType: KioskEvent.EventTypes.Communications,
                                                              id: KioskEvent.EventIds.ResetCommunicationsRouter,
                                                              success: hardwareSuccess,
                                                              duration: hardwareDuration,
                                                              relatedId: _relatedId,
                                                              data: hardwareSuccess ? new { Supported = hardwareSupported }.ToJson() : new { Message = hardwareMessage }.ToJson()));
                }
            }
        }

        private bool SupportsRouterReset(Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService hal)
        {
            // Errors from the capability query are written to the log and treated as no support,
            // so no power cycle follows.
            var error = hal.SupportsRouterReset(out bool supported);
            if (error!=null && error.Any())
            {
                error.ToLogHelper();
                return false;
            }
            return supported;
        }

        /// <summary>
        /// Read settings from configuration
        /// </summary>
        private void ReadConfiguration()
        {
            // Read on every Start and Restart, so changed limits apply from the next call of
            // either method.
            var section = Services.Configuration.Configuration.Instance.Current.KioskHealth;
            _routerActive = section.RouterActive;
            _routerReporting = section.RouterReporting;
            _routerHealing = section.RouterHealing;
            _routerResetRetryMinutes = section.RouterResetRetryMinutes;
            _routerResetAfterXMessageFailures = section.RouterResetAfterXMessageFailures;
            _routerResetMaxAttempts = section.RouterResetMaxAttempts;
            LogHelper.Instance.Log("RouterHealth Active {0}", _routerActive);
            LogHelper.Instance.Log("RouterHealth Reporting {0}", _routerReporting);
            LogHelper.Instance.Log("RouterHealth Healing {0}", _routerHealing);
            LogHelper.Instance.Log("RouterHealth ResetRetryMinutes {0}", _routerResetRetryMinutes);
            LogHelper.Instance.Log("RouterHealth ResetAfterXMessageFailures {0}", _routerResetAfterXMessageFailures);
            LogHelper.Instance.Log("RouterHealth ResetMaxAttempts {0}", _routerResetMaxAttempts);
        }

        /// <summary>
        /// Reset
        /// </summary>
        private void Reset()
        {
            _lastActive = null;
            _lastNoActivity = null;
            _firstNoActivity = null;
            _resetAttempts = 0;
            _relatedId = null;
            _noActivityCount = 0;
            _lastReset = null;
        }
    }
}
