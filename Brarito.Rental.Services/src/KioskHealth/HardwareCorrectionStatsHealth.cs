/*
 * Uploads the hardware service's stored correction statistics as kiosk events once, when Start
 * runs. Start reads two configuration flags and, if the feature is active, fetches the statistics.
 * When reporting is on, each statistic becomes an event of type 4, and all of them share one new
 * related id. The stored statistics are then removed from the hardware service. Restart only
 * rereads the flags and never uploads; Stop clears both flags.
 */
using System;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskEvents;
using KioskEvent = Brarito.Rental.Model.KioskEvent;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Services.Configuration;

namespace Brarito.Rental.Services.KioskHealth
{
    public class HardwareCorrectionStatsHealth : IKioskHealthItem
    {
        /// <summary>
        /// Every statistics event uses this event type, passed as a raw int rather than a
        /// KioskEventTypes member.
        /// </summary>
        private const int HardwareCorrectionStatsEventType = 4;

        private IKioskEventService _kioskEvents;

        private bool _hcsActive;
        private bool _hcsReporting;

        public HardwareCorrectionStatsHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
        }
	

        public void Start()
		{
			try
            {
                LogHelper.Instance.Log("HardwareCorrectionStats.Start");

                ReadConfiguration();

                if (_hcsActive)
                {
                    // This is the only call to SendStatsToEvents. Statistics recorded after Start
                    // are therefore picked up only by a later Start, not by Restart.
                    SendStatsToEvents();
                }
            }
			catch (Exception ex)
            {
                LogHelper.Instance.LogException($"HardwareCorrectionStats.Start - exception occurred", ex);
            }
        }

        public void Stop()
        {
            LogHelper.Instance.Log("HardwareCorrectionStats.Stop");

            _hcsActive = false;
            _hcsReporting = false;
        }

        public void Restart()
        {
            try
            {
                LogHelper.Instance.Log("HardwareCorrectionStats.Restart");

                ReadConfiguration();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException($"HardwareCorrectionStats.Restart - exception occurred", ex);
            }
        }

        /// <summary>
        /// Extracts Statistics from the HardwareService and puts them onto the kiosk events.
        /// </summary>
        private void SendStatsToEvents()
        {
            // Returns when inactive, so nothing is read from or removed from the hardware service.
            if (!_hcsActive)
            {
                return;
            }

            var hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
            if (hardwareService == null)
            {
                LogHelper.Instance.Log("HardwareCorrectionStats.SendStatsToEvents - IHardwareService is not available.");
                return;
            }

            // The call returns an error list and outputs the statistics. A null error list ends
            // the run with nothing sent or removed. A non-empty list is logged, and processing
            // still continues.
            var errors = hardwareService.GetHardwareCorrectionStats(out var stats);
            if (errors == null) return;

            if (errors.Count > 0)
            {
                errors.ToLogHelper();
            }

            var count = 0;
            if (stats != null)
            {
                // One id is shared by every event in this batch so the batch can be grouped.
                var relatedId = Guid.NewGuid();

                count = stats.Count;
                LogHelper.Instance.Log($"HardwareCorrectionStats.SendStatsToEvents - Found {count} Stats.");

                // With reporting off, count is still set above, so the statistics are removed
                // below without ever being sent.
                if (_hcsReporting)
                {
                    stats.ForEach(s =>
                    {
                        var eventType = HardwareCorrectionStatsEventType;
                        var subType = ToSubType(s.StatisticType);
                        var ok = s.CorrectionOk;
                        var data = new { ProgramName = s.ProgramName }.ToJson();

                        var kioskEvent = KioskEvent.NewEvent(eventType, subType, ok, relatedId: relatedId, data: data);
                        // Overwrites the event time with the moment of the correction, in UTC,
                        // instead of the upload time.
                        kioskEvent.EventTime = s.CorrectionTime.ToUniversalTime();

                        _kioskEvents.AddEvent(kioskEvent);
                    });
                }
            }

            // Removal happens only when at least one statistic was found. A null list or an empty
            // list leaves count at 0 and removes nothing.
            if (count > 0)
            {
                LogHelper.Instance.Log($"HardwareCorrectionStats.SendStatsToEvents - Removing {count} Stats.");
                // The first callback ignores its arguments, the second logs each status at Debug
                // level, and the out result is discarded.
                hardwareService.RemoveHardwareCorrectionStats((jobIdentity, dateTime, message) =>
                    {
                    },
                    (jobIdentity, status) => LogHelper.Instance.Log($"Message: {status}", LogEntryType.Debug),
                    out _);
            }
        }

        private int ToSubType(HardwareCorrectionStatisticType statType)
        {
            // Maps each statistic type into a block of subtypes. For example, a statistic type
            // whose numeric value is 2 becomes KioskHealth_HardwareCorrectionStatsOffset + 2.
            return (int)KioskEventSubTypes.KioskHealth_HardwareCorrectionStatsOffset + (int)statType;
        }

        /// <summary>
        /// Reads the KioskConfiguration.
        /// </summary>
        private void ReadConfiguration()
        {
            var kioskHealthConfiguration = Configuration.Configuration.Instance.Current.KioskHealth;

            _hcsActive = kioskHealthConfiguration.HardwareCorrectionStatsActive;
            _hcsReporting = kioskHealthConfiguration.HardwareCorrectionStatsReporting;

            LogHelper.Instance.Log("Hardware Correction Stats Active {0}", _hcsActive);
            LogHelper.Instance.Log("Hardware Correction Stats Reporting {0}", _hcsReporting);
        }
    }
}
