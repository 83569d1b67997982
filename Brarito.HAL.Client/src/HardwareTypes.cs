/*
 * Shared value types for HAL clients: job priority and status, a schedule, a command result whose
 * success comes from its error list, and plain deck and slot positions and ranges.
 */
using System;
using Brarito.HAL.Component.Model;

namespace Brarito.HAL.Client
{
    /// <summary>
    /// Lower numbers rank higher: Highest is 1 and Lowest is 7.
    /// </summary>
    public enum HardwareJobPriority
    {
        Highest = 1,
        High = 2,
        AboveNormal = 3,
        Normal = 4,
        BelowNormal = 5,
        Low = 6,
        Lowest = 7
    }

    public enum HardwareJobStatus
    {
        Initial,
        Running,
        Suspended,
        Cancelled,
        Aborted,
        Completed,
        CompletedWithError
    }

    public class HardwareJobSchedule
    {
        /// <summary>
        /// A new schedule has Normal priority and a null StartTime.
        /// </summary>
        public HardwareJobPriority Priority { get; set; } = HardwareJobPriority.Normal;
        public DateTime? StartTime { get; set; }
    }

    public class HardwareCommandResult
    {
        public HardwareCommandResult()
        {
            Errors = new ErrorList();
        }

        /// <summary>
        /// True when every error is a warning, including when there are none. For example, one
        /// warning gives true; one warning plus one error gives false.
        /// </summary>
        public bool Success { get { return Errors.TrueForAll(e => e.IsWarning); } }
        public ErrorList Errors { get; private set; }
    }

    public class Location
    {
        public int Deck { get; set; }
        public int Slot { get; set; }
    }

    public class SlotRange
    {
        public SlotRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; private set; }
        public int End { get; private set; }
    }

    public class SyncRange
    {
        public SyncRange(int startDeck, int endDeck, SlotRange slots)
        {
            StartDeck = startDeck;
            EndDeck = endDeck;
            Slots = slots;
        }

        public int StartDeck { get; private set; }
        public int EndDeck { get; private set; }
        public SlotRange Slots { get; private set; }
    }
}
