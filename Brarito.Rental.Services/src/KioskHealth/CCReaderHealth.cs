/*
 * Tracks card reader health by counting failed reads and bad-data reads. It logs a kiosk event for
 * each one and sends an alert whenever a count reaches a multiple of its configured threshold.
 * Start reads the settings and clears the counters. EventOccurred is then called once per read
 * attempt and updates a shared streak state: an inactivity flag, a related id and two counters. A
 * good read clears that state. Every public member takes the same write lock with a five-second
 * timeout and only logs an error when it cannot get it.
 */
#region

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Model.KioskEvents;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Services.Configuration;
using System;
using System.Threading;

#endregion

namespace Brarito.Rental.Services.KioskHealth
{
    public class CCReaderHealth : IKioskHealthItem, ICCReaderHealth
    {
        private IKioskEventService _kioskEvents;
        private bool _CCReaderActive;
        private bool _CCReaderSendNoDataEvents;
        private bool _CCReaderSendBadDataEvents;
        private int _CCReaderNoDataAttemptsToAlert;
        private int _CCReaderBadDataAttemptsToAlert;
        /// <summary>
        /// Guards every field below. The lock forbids recursion, so code holding it must call the
        /// Internal methods, never the public ones, which would throw LockRecursionException.
        /// </summary>
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Milliseconds each public method waits for the write lock before logging an error and
        /// returning without doing anything.
        /// </summary>
        private int _lockTimeout = 5000;
        /// <summary>
        /// Set by any failed or bad read and cleared by Reset. It decides whether a later good read
        /// logs the recovery event.
        /// </summary>
        private bool _inactivityOccurred;
        /// <summary>
        /// Id of the first event in the current failure streak. Later events of either kind carry
        /// it as RelatedId, so the whole streak can be grouped.
        /// </summary>
        private Guid? _relatedId;
        private int _failedAttemptCount;
        private int _readErrorCount;

        public CCReaderHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
        }

        public void Start()
        {
            // On timeout the start is skipped, leaving the previous configuration and counters in
            // place.
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("CCReaderHealth.Start", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("CCReaderHealth.Start - exception occurred", ex);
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
                LogHelper.Instance.LogError("CCReaderHealth.Stop", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                InternalStop();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("CCReaderHealth.Stop - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private void InternalStart()
        {
            try
            {
                // Configuration is reread on every start, so Restart picks up changed settings.
                ReadConfiguration();

                // When inactive, the counters are left as they were. EventOccurred then ignores
                // every call until a later start finds the reader active.
                if (!_CCReaderActive)
                {
                    LogHelper.Instance.Log("CCReaderHealth is not active");
                }
                else
                {
                    LogHelper.Instance.Log("CCReaderHealth.InternalStart");
                    Reset();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("CCReaderHealth.InternalStart - exception occurred", ex);
            }
        }

        private void InternalStop()
        {
            try
            {
                LogHelper.Instance.Log("CCReaderHealth.InternalStop");
                // Only the flag is cleared. Counters and the related id persist until the next
                // active start resets them.
                _CCReaderActive = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("CCReaderHealth.InternalStop - exception occurred", ex);
            }
        }

        public void Restart()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("CCReaderHealth.Restart", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                LogHelper.Instance.Log("CCReaderHealth.ReStart");
                // Stop and start run under one hold of the lock, so no EventOccurred call can run
                // between them.
                InternalStop();
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("CCReaderHealth.Restart - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void EventOccurred(bool dataWasReceived, bool hasError)
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("CCReaderHealth.EventOccurred", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                // Before Start, or after Stop, the flag is false and the call has no effect.
                if (_CCReaderActive)
                {
                    LogHelper.Instance.Log(string.Format("CCReaderHealth.EventOccurred dataWasReceived: {0}, hasError: {1}.", dataWasReceived, hasError));
                    if (dataWasReceived)
                    {
                        // A read with an error counts as bad data only when bad-data events are
                        // enabled. Otherwise it falls to the else branch and is treated like a
                        // good read, ending the streak.
                        if (hasError && _CCReaderSendBadDataEvents)
                        {
                            _readErrorCount++;
                            _inactivityOccurred = true;
                            // Event code 601 carries the running error count in its JSON data.
                            var kioskEvent = KioskEvent.NewEvent(6, 601, false, null, null, new
                            {
                                errorCount = _readErrorCount
                            }.ToJson());
                            // The first event of a streak becomes its own related id. Later
                            // events, including no-data ones, reuse it.
                            if (!_relatedId.HasValue)
                            {
                                _relatedId = kioskEvent.Id;
                                kioskEvent.RelatedId = _relatedId;
                            }
                            kioskEvent.RelatedId = _relatedId;
                            _kioskEvents.AddEvent(kioskEvent);
                            // Alerts fire on every multiple of the threshold: with 3, the third,
                            // sixth and ninth bad reads each send one. A threshold of zero makes
                            // the modulo throw after the event was added, and the catch below logs
                            // it.
                            if (_readErrorCount % _CCReaderBadDataAttemptsToAlert == 0)
                            {
                                SendAlert(kioskEvent, "CCReaderReadErrors");
                            }
                        }
                        else
                        {
                            // The recovery event, linked to the streak's first event, is logged
                            // only if a failure happened since the last reset and no-data events
                            // are enabled.
                            if (_inactivityOccurred && _CCReaderSendNoDataEvents)
                            {
                                _kioskEvents.AddEvent(KioskEvent.NewEvent(6, 602, true, default(int?), _relatedId));
                            }

                            // Every read reaching this branch clears both counters, so the
                            // thresholds count failures since the last such read.
                            Reset();
                        }
                    }
                    else
                    {
                        // Failures are counted and mark inactivity even when no-data events are
                        // disabled, though nothing is logged or alerted then.
                        _failedAttemptCount++;
                        _inactivityOccurred = true;
                        if (_CCReaderSendNoDataEvents)
                        {
                            var kioskEvent = KioskEvent.NewEvent(6, 600, true, default(int?), null, new
                            {
                                failedAttempts = _failedAttemptCount
                            }.ToJson());
                            if (!_relatedId.HasValue)
                            {
                                _relatedId = kioskEvent.Id;
                                kioskEvent.RelatedId = _relatedId;
                            }
                            kioskEvent.RelatedId = _relatedId;
                            _kioskEvents.AddEvent(kioskEvent);
                            // Same multiple-of-threshold rule as for bad reads, using the no-data
                            // threshold: with 5, failures 5 and 10 alert.
                            if (_failedAttemptCount % _CCReaderNoDataAttemptsToAlert == 0)
                            {
                                SendAlert(kioskEvent, "CCReaderInactivity");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("CCReaderHealth.EventOccurred - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        #region Private Methods

        /// <summary>
        /// Returns without sending when either the health service or the store manager cannot be
        /// resolved. The event's JSON data becomes the alert body and the kiosk id its source.
        /// </summary>
        private void SendAlert(KioskEvent kioskEvent, string subType, Action action = null)
        {
            IHealthServices service = ServiceLocator.Instance.GetService<IHealthServices>();
            if (service == null)
                return;
            IStoreManager service2 = ServiceLocator.Instance.GetService<IStoreManager>();
            if (service2 == null)
                return;
            service.SendAlert(service2.KioskId.ToString(), "ApplicationCrash", subType, kioskEvent.Data, DateTime.Now, null, action);
        }

        /// <summary>
        /// Ends the current streak so the next failure starts a new related id and counts from one
        /// again.
        /// </summary>
        private void Reset()
        {
            _inactivityOccurred = false;
            _relatedId = null;
            _failedAttemptCount = 0;
            _readErrorCount = 0;
        }

        /// <summary>
        /// Copies the five kiosk health settings into fields, so EventOccurred never touches
        /// configuration. The values stay fixed until the next Start or Restart.
        /// </summary>
        private void ReadConfiguration()
        {
            var healthConfiguration = Configuration.Configuration.Instance.Current.KioskHealth;
            _CCReaderActive = healthConfiguration.CCReaderActive;
            _CCReaderSendNoDataEvents = healthConfiguration.CCReaderSendNoDataEvents;
            _CCReaderSendBadDataEvents = healthConfiguration.CCReaderSendBadDataEvents;
            _CCReaderNoDataAttemptsToAlert = healthConfiguration.CCReaderNoDataAttemptsToAlert;
            _CCReaderBadDataAttemptsToAlert = healthConfiguration.CCReaderBadDataAttemptsToAlert;

            LogHelper.Instance.Log("CCReaderHealth Active {0}", _CCReaderActive);
            LogHelper.Instance.Log("CCReaderHealth Send No Data Events {0}", _CCReaderSendNoDataEvents);
            LogHelper.Instance.Log("CCReaderHealth Failed Attempts {0}", _CCReaderNoDataAttemptsToAlert);
            LogHelper.Instance.Log("CCReaderHealth Send Read Errors {0}", _CCReaderSendBadDataEvents);
            LogHelper.Instance.Log("CCReaderHealth Error Attempts {0}", _CCReaderBadDataAttemptsToAlert);
        }

        #endregion
    }
}
