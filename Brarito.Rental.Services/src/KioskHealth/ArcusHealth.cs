/*
 * Turns named hardware-correction events into kiosk events, controlled by two configuration flags.
 * Start and Restart reload those flags, and Stop clears both, so EventOccurred ignores every event
 * until configuration is read again. A "HardwareCorrectionStart" event records the current
 * shopping session id and the local time. Any other event, when reporting is on, is sent as a
 * Hardware kiosk event that carries the milliseconds elapsed since that start and the same related
 * id. The start time and related id persist across events and change only when the next start
 * event arrives.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskEvents;
using Brarito.Rental.Model.KioskHealth;
using Brarito.Rental.Services.Configuration;
using System;
using System.Runtime.CompilerServices;

namespace Brarito.Rental.Services.KioskHealth
{
    public class ArcusHealth : IArcusHealth, IKioskHealthItem
    {
        private IKioskEventService _kioskEvents;

        /// <summary>
        /// Names are matched by exact, case-sensitive equality in EventOccurred. Any name other
        /// than the start name is still reported: it gets the HardwareCorrection subtype and
        /// correctionOk false unless it is one of the two success names.
        /// </summary>
        private const string HardwareCorrectionStart = "HardwareCorrectionStart";
        private const string HardwareCorrectionSuccess = "HardwareCorrectionSuccess";
        private const string HardwareCorrectionVendSuccess = "HardwareCorrectionVendSuccess";
        private const string HardwareCorrectionVendFailure = "HardwareCorrectionVendFailure";

        private bool _arcusActive;
        private bool _arcusReporting;
        private DateTime? _lastReportedStartTime;
        /// <summary>
        /// Stays null until a start event arrives. It becomes null again if no shopping session
        /// service or session exists at that time, because of the ?. lookup.
        /// </summary>
        private Guid? _relatedId = null;


        public ArcusHealth(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
        }

        public void Start()
		{
			try
            {
                LogHelper.Instance.Log("ArcusHealth.Start");
                // If reading configuration throws before the flags are assigned, the exception is
                // only logged and the flags keep their previous values.
                ReadConfiguration();
            }
			catch (Exception ex)
            {
                LogHelper.Instance.LogException($"ArcusHealth.Start - exception occurred", ex);
            }
        }

        public void Stop()
        {
            LogHelper.Instance.Log("ArcusHealth.Stop");

            // Only the flags are cleared. The start time and related id survive, so after a
            // Restart a completion event can still measure its duration from a start recorded
            // before Stop.
            _arcusActive = false;
            _arcusReporting = false;
        }

        public void Restart()
        {
			try
            {
               LogHelper.Instance.Log("ArcusHealth.Restart");
                ReadConfiguration();
            }
			catch (Exception ex)
			{
               LogHelper.Instance.LogException($"ArcusHealth.Restart - exception occurred", ex);
			}
        }


        public void EventOccurred(string eventType)
        {
            if (_arcusActive)
            {
                LogHelper.Instance.Log("ArcusHealth Event Occurred: {0}", eventType);

                int? duration = null;

                if (eventType == HardwareCorrectionStart)
                {
                    var session = ServiceLocator.Instance.GetService<IShoppingSession>();
                    _relatedId = session?.Id;
                    _lastReportedStartTime = DateTime.Now;
                }
                else
                {
                    // With reporting off, completion events are only logged, but start events
                    // above still update the start time and related id.
                    if (_arcusReporting)
                    {
                        int subType = (int)KioskEventSubTypes.KioskHealth_HardwareCorrection;
                        // For example, "HardwareCorrectionVendFailure" yields the HardwareVend
                        // subtype with correctionOk false, and "HardwareCorrectionSuccess" yields
                        // HardwareCorrection with true.
                        if (eventType == HardwareCorrectionVendSuccess || eventType == HardwareCorrectionVendFailure)
                        {
                            subType = (int)KioskEventSubTypes.KioskHealth_HardwareVend;
                        }

                        bool correctionOk = eventType == HardwareCorrectionVendSuccess || eventType == HardwareCorrectionSuccess;
                        // Without any prior start event, duration stays null. Example: a start at
                        // 10:00:00.000 followed by a success at 10:00:02.5007 gives 2500, because
                        // the cast truncates fractional milliseconds.
                        if (_lastReportedStartTime.HasValue)
                            duration = (int)(DateTime.Now - _lastReportedStartTime.Value).TotalMilliseconds;
                        // The payload is the same for every subtype, including plain hardware
                        // corrections.
                        var data = new { processType = "Vend" }.ToJson();

                        _kioskEvents.AddEvent(KioskEvent.NewEvent((int)KioskEventTypes.Hardware, subType, correctionOk, duration, _relatedId, data));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the KioskConfiguration.
        /// </summary>
        private void ReadConfiguration()
        {
            var kioskHealthConfiguration = Configuration.Configuration.Instance.Current.KioskHealth;

            _arcusActive = kioskHealthConfiguration.ArcusActive;
            _arcusReporting = kioskHealthConfiguration.ArcusReporting;

            LogHelper.Instance.Log("ArcusHealth Active {0}", _arcusActive);
            LogHelper.Instance.Log("ArcusHealth Reporting {0}", _arcusReporting);
        }
    }
}
