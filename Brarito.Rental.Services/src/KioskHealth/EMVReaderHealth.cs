/*
 * Watches the EMV card reader in two ways. It counts consecutive sessions that ended in technical
 * fallback, logging linked kiosk events and alerting at each multiple of a threshold. It also
 * keeps a persisted, per-reader disconnect history that latches a contactless-off flag once too
 * many disconnects fall within a time window. Start reads settings and clears the fallback streak;
 * SessionWasInTechnicalFallback is called per session, TrackCardReaderDisconnects per disconnect,
 * and ContactlessOffDueToDisconnectThresholdReached reports the latch. The history lives in the
 * persistent data cache, tied to the reader serial number, and all public members share one
 * non-recursive write lock with a five-second timeout.
 */
#region

using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using Brarito.Rental.Model.KioskClientService.Configuration;
using Brarito.Rental.Model.KioskEvents;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Services.App;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.Threading;

#endregion

namespace Brarito.Rental.Services.KioskHealth
{
    public class EMVReaderHealth : IKioskHealthItem, IEMVReaderHealth
    {
        /// <summary>
        /// Persisted disconnect record for one reader, serialized to JSON in the persistent data
        /// cache. Its history and flags belong to the serial number it holds.
        /// </summary>
        private class EMVDisconnectData : IPersistentData
        {
            /// <summary>
            /// Local times of tracked disconnects, kept only within the sample window by Trim.
            /// </summary>
            public List<DateTime> RebootEvents { get; private set; } = new List<DateTime>();

            /// <summary>
            /// Private parameterless constructor marked for Newtonsoft.Json, so deserialization can
            /// create instances while other code goes through CreateFor.
            /// </summary>
            [JsonConstructor]
            private EMVDisconnectData()
            {
                // default - used by json deserializer
            }

            private EMVDisconnectData(string serialNumber)
            {
                DeviceSerialNumber = serialNumber;
            }

            public static EMVDisconnectData CreateFor(string serialNumber)
            {
                return new EMVDisconnectData(serialNumber);
            }

            public bool InMaintentanceMode { get; set; }

            public bool ContactlessOff { get; set; }

            public string DeviceSerialNumber { get; set; }

            /// <summary>
            /// Case-insensitive ordinal comparison; a null or different argument gives false.
            /// </summary>
            public bool SerialNumberSameAs(string right)
            {
                return DeviceSerialNumber.Equals(right, StringComparison.OrdinalIgnoreCase);
            }

            public void Increment()
            {
                RebootEvents.Add(DateTime.Now);
            }

            /// <summary>
            /// Drops entries older than the given number of hours before now. With 48, a disconnect
            /// from 49 hours ago is removed and one from 47 hours ago is kept.
            /// </summary>
            public void Trim(int hoursToHold)
            {
                RebootEvents.RemoveAll(dt => dt < DateTime.Now.AddHours(-hoursToHold));
            }

            /// <summary>
            /// Unconditionally starts a fresh record for the given serial, clearing both flags and
            /// the history.
            /// </summary>
            public void ReplaceReader(string newSerialNumber)
            {
                DeviceSerialNumber = newSerialNumber;
                InMaintentanceMode = false;
                ContactlessOff = false;
                RebootEvents.Clear();
            }

            /// <summary>
            /// Applies the same reset as ReplaceReader, but only for a non-empty serial that
            /// differs, ignoring case, from the stored one. The same reader keeps its history and
            /// its contactless-off latch.
            /// </summary>
            public void UpdateSerialNumber(string serialNumber)
            {
                if (string.IsNullOrEmpty(serialNumber))
                {
                    return;
                }
                if (SerialNumberSameAs(serialNumber))
                {
                    return;
                }
                DeviceSerialNumber = serialNumber;
                InMaintentanceMode = false;
                ContactlessOff = false;
                RebootEvents.Clear();
            }
        }

        /// <summary>
        /// Cache key under which the single disconnect record is read and written.
        /// </summary>
        private const string CardReaderDisconnectCachFile = "EMVDisconnectData";

        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private readonly int _lockTimeout = 5000;
        private readonly IKioskEventService _kioskEvents;
        private bool _EMVReaderActive;
        private bool _EMVReaderTrackMultipleFallbacks;
        private int _EMVReaderMultipleFallbacksThreshold;
        private bool _EMVReaderDisconnectAlertActive;
        /// <summary>
        /// Number of disconnects inside the sample window that latches contactless off. This
        /// default and the window below are replaced by configuration on Start.
        /// </summary>
        private int _EMVReaderDisconnectAlertVelocity = 50;
        private int _EMVReaderDisconnectSampleSizeHours = 48;
        /// <summary>
        /// Fallback sessions in the current streak, cleared by Reset on a non-fallback session or
        /// an active start.
        /// </summary>
        private int _technicalFallbackSessionCount;
        /// <summary>
        /// Id of the streak's first fallback event. It becomes the RelatedId of every later
        /// fallback event and of the reset event.
        /// </summary>
        private Guid? _firstTechnicalFallbackEventId;

        public EMVReaderHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
        }

        public void Start()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("EMVReaderHealth.Start", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.Start - exception occurred", ex);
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
                LogHelper.Instance.LogError("EMVReaderHealth.Stop", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                InternalStop();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.Stop - exception occurred", ex);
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
                ReadConfiguration();

                if (!_EMVReaderActive)
                {
                    LogHelper.Instance.Log("EMVReaderHealth is not active");
                }
                else
                {
                    LogHelper.Instance.Log("EMVReaderHealth.InternalStart");
                    Reset();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.InternalStart - exception occurred", ex);
            }
        }

        private void InternalStop()
        {
            try
            {
                LogHelper.Instance.Log("EMVReaderHealth.InternalStop");
                // Only the flag is cleared. The fallback streak and the persisted disconnect
                // record are untouched, and every public member does nothing until an active
                // start.
                _EMVReaderActive = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.InternalStop - exception occurred", ex);
            }
        }

        public void Restart()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("EMVReaderHealth.Restart", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                LogHelper.Instance.Log("EMVReaderHealth.ReStart");
                // Stop and start run under one hold of the lock, so no tracking call can slip
                // between them.
                InternalStop();
                InternalStart();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.Restart - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void SessionWasInTechnicalFallback(bool inFallback)
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("EMVReaderHealth.SessionWasInTechnicalFallback", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }
            try
            {
                // Both the reader check and fallback tracking must be enabled; otherwise the call
                // changes nothing.
                if (_EMVReaderActive && _EMVReaderTrackMultipleFallbacks)
                {
                    KioskEvent kioskEvent;
                    if (inFallback)
                    {
                        if (_firstTechnicalFallbackEventId.HasValue)
                        {
                            // A later fallback in the streak is linked to the first one.
                            kioskEvent = KioskEvent.NewEvent(7, 700, true, null, _firstTechnicalFallbackEventId, TechnicalFallbackSessionEventData);
                        }
                        else
                        {
                            // The first fallback of a streak links to itself, and its id is kept
                            // for the rest of the streak.
                            kioskEvent = KioskEvent.NewEvent(7, 700, true, null, null, TechnicalFallbackSessionEventData);
                            kioskEvent.RelatedId = kioskEvent.Id;
                            _firstTechnicalFallbackEventId = kioskEvent.Id;
                        }

                        // The event data was built before this increment, so its SessionCount
                        // already equals the new count. With a threshold of 3, the third session
                        // has SessionCount 3, the count becomes 3, and 3 % 3 == 0 sends an alert;
                        // the sixth session alerts again. A threshold of zero makes the modulo
                        // throw, and the catch logs it before the event is added.
                        ++_technicalFallbackSessionCount;
                        if (_technicalFallbackSessionCount % _EMVReaderMultipleFallbacksThreshold == 0)
                        {
                            // The alert is sent before the event is queued, with the event's JSON
                            // as its message.
                            SendAlert(kioskEvent.Data, "MultipleTechnicalFallbackTransactions");
                        }

                        _kioskEvents.AddEvent(kioskEvent);
                    }
                    else
                    {
                        // A reset event is logged only if a streak was in progress.
                        if (_technicalFallbackSessionCount > 0)
                        {
                            _kioskEvents.AddEvent(KioskEvent.NewEvent(7, 701, true, null, _firstTechnicalFallbackEventId, TechnicalFallbackSessionResetEventData));
                        }

                        Reset();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.SessionWasInTechnicalFallback - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void TrackCardReaderDisconnects()
        {
            if (!_lock.TryEnterWriteLock(_lockTimeout))
            {
                LogHelper.Instance.LogError("EMVReaderHealth.TrackCardReaderDisconnects", "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                return;
            }

            try
            {
                if (_EMVReaderActive)
                {

                    LogHelper.Instance.Log("EMVReaderHealth.TrackCardReaderDisconnects - Start");
                    // Nothing is recorded when no serial number is available, since the record is
                    // tied to it.
                    string serialNumber = FetchReaderSerialNumber();
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        LogHelper.Instance.Log("EMVReaderHealth.TrackCardReaderDisconnects - Found serial number");
                        var cache = ServiceLocator.Instance.GetService<IPersistentDataCacheService>();
                        // Without a cache service the disconnect is not counted at all.
                        if (cache != null)
                        {
                            EMVDisconnectData disconnectData;
                            if (cache.Exists(CardReaderDisconnectCachFile))
                            {
                                LogHelper.Instance.Log("EMVReaderHealth.TrackCardReaderDisconnects - cache file exists");
                                // The stored record may belong to an earlier reader;
                                // UpdateSerialNumber below handles that case.
                                disconnectData = cache.Read<EMVDisconnectData>(CardReaderDisconnectCachFile, false).Data;
                            }
                            else
                            {
                                LogHelper.Instance.Log("EMVReaderHealth.TrackCardReaderDisconnects - creating cache data");
                                disconnectData = EMVDisconnectData.CreateFor(serialNumber);
                            }
                            // Order matters. A swapped reader clears the old history first, then
                            // entries outside the window are dropped, then this disconnect is
                            // added. The count checked next therefore covers only this reader over
                            // the last window of hours, including now.
                            disconnectData.UpdateSerialNumber(serialNumber);
                            disconnectData.Trim(_EMVReaderDisconnectSampleSizeHours);
                            disconnectData.Increment();

                            CheckDisconnectAlertAndContactlessOffThreshold(disconnectData);

                            // The record is written back on every call, saving the new timestamp
                            // and any newly latched flag.
                            cache.Write(disconnectData, CardReaderDisconnectCachFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("EMVReaderHealth.TrackCardReaderDisconnects - exception occurred", ex);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Reports the latched contactless-off flag only when the reader check and disconnect
        /// alerts are both enabled and the cached record belongs to the reader now installed. A
        /// lock timeout, missing cache, serial mismatch or exception yields false.
        /// </summary>
        public bool ContactlessOffDueToDisconnectThresholdReached
        {
            get
            {
                bool retval = false;

                if (!_lock.TryEnterWriteLock(_lockTimeout))
                {
                    LogHelper.Instance.LogError("EMVReaderHealth.ContactlessOffDueToDisconnectThresholdReached",
                        "TryEnterWriteLock timeout expired prior to acquiring the lock.");
                    return retval;
                }
                try
                {

                    if (_EMVReaderActive)
                    {
                        var cache = ServiceLocator.Instance.GetService<IPersistentDataCacheService>();
                        if (cache != null && cache.Exists(CardReaderDisconnectCachFile))
                        {
                            var saveDataWrapper = cache.Read<EMVDisconnectData>(CardReaderDisconnectCachFile, false);
                            if (saveDataWrapper != null)
                            {
                                string serialNumber = FetchReaderSerialNumber();
                                if (saveDataWrapper.Data.SerialNumberSameAs(serialNumber))
                                {
                                    retval = _EMVReaderDisconnectAlertActive && saveDataWrapper.Data.ContactlessOff;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.LogException("EMVReaderHealth.TrackCardReaderDisconnects - exception occurred", ex);
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
                return retval;
            }
        }

        #region Private Methods

        private void SendAlert(string message, string subType)
        {
            // Nothing is sent when no health service is registered.
            ServiceLocator.Instance.GetService<IHealthServices>()?.SendAlert(KioskId, "HardwareError", subType, message, DateTime.Now);
        }

        private void Reset()
        {
            _technicalFallbackSessionCount = 0;
            _firstTechnicalFallbackEventId = null;
        }

        private string FetchReaderSerialNumber()
        {
            var machineSettings = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
            // Gives an empty string when the setting is absent, and null when no settings store is
            // registered. Callers treat both as no serial.
            return machineSettings?.GetValue("Store", "ReaderSerialNumber", "");
        }

        private void ReadConfiguration()
        {
            var healthConfiguration = Configuration.Configuration.Instance.Current.KioskHealth;
            _EMVReaderActive = healthConfiguration.EMVReaderActive;
            _EMVReaderTrackMultipleFallbacks = healthConfiguration.EMVReaderTrackMultipleFallbacks;
            _EMVReaderMultipleFallbacksThreshold = healthConfiguration.EMVReaderMultipleFallbacksThreshold;
            _EMVReaderDisconnectAlertActive = healthConfiguration.EMVReaderDisconnectAlertActive;
            _EMVReaderDisconnectAlertVelocity = healthConfiguration.EMVReaderDisconnectAlertVelocity;
            _EMVReaderDisconnectSampleSizeHours = healthConfiguration.EMVReaderDisconnectSampleSizeHours;

            LogHelper.Instance.Log($"EMVReaderHealth Active {_EMVReaderActive}");
            LogHelper.Instance.Log($"EMVReaderHealth Track Multiple Technical Fallback Sessions Over Threshold {_EMVReaderTrackMultipleFallbacks}");
            LogHelper.Instance.Log($"EMVReaderHealth Multiple Technical Fallback Sessions Threshold {_EMVReaderMultipleFallbacksThreshold}");
            LogHelper.Instance.Log($"EMVReaderHealth Disconnect Alert Velocity {_EMVReaderDisconnectAlertVelocity}");
            LogHelper.Instance.Log($"EMVReaderHealth Disconnect Sample Size Hours {_EMVReaderDisconnectSampleSizeHours}");
        }

        /// <summary>
        /// Latches contactless off the first time the windowed count reaches the velocity. With 50
        /// and a 48-hour window, the 50th disconnect within 48 hours sets the flag. Once latched,
        /// later calls skip the check, so the alert goes out at most once per latch, and the flag
        /// stays until the serial number changes.
        /// </summary>
        private void CheckDisconnectAlertAndContactlessOffThreshold(EMVDisconnectData data)
        {
            LogHelper.Instance.Log("EMVReaderHealth.CheckDisconnectAlertAndContactlessOffThreshold - start");
            if (!data.ContactlessOff)
            {
                if (data.RebootEvents.Count >= _EMVReaderDisconnectAlertVelocity)
                {
                    LogHelper.Instance.Log("EMVReaderHealth.CheckDisconnectAlertAndContactlessOffThreshold - over contactless disconnect threshold");
                    data.ContactlessOff = true;
                    // The flag is latched even when alerts are off, but the public property only
                    // reports it while alerts are on.
                    if (_EMVReaderDisconnectAlertActive)
                    {
                        SendAlert("EMV reader disconnect alert threshold reached.", "EMVReaderDisconnectAlertVelocityReached");
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to "0" when no store manager is registered.
        /// </summary>
        private string KioskId => Brarito.Core.ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId.ToString() ?? "0";

        /// <summary>
        /// SessionCount is one ahead of the counter because this data is built before the counter
        /// is incremented for the current session.
        /// </summary>
        private string TechnicalFallbackSessionEventData => new
        {
            SessionCount = 1 + _technicalFallbackSessionCount,
            Threshold = _EMVReaderMultipleFallbacksThreshold
        }.ToJson();

        private string TechnicalFallbackSessionResetEventData => new
        {
            ResetOccurred = true
        }.ToJson();

        #endregion
    }
}
