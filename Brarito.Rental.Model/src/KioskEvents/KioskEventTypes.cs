using System;

namespace Brarito.Rental.Model.KioskEvents
{
    /// <summary>
    /// The kinds of kiosk events the health monitors record.
    /// </summary>
    public enum KioskEventTypes
    {
        KioskHealth = 1,
        Hardware = 2,
        Communications = 3
    }

    /// <summary>
    /// What happened; a hardware correction statistic is recorded as the offset plus the statistic's number.
    /// </summary>
    public enum KioskEventSubTypes
    {
        KioskHealth_ViewHeal = 1,
        KioskHealth_ViewInActivity = 2,
        KioskHealth_ViewHealAttempt = 3,
        KioskHealth_HardwareCorrection = 4,
        KioskHealth_HardwareVend = 5,
        TouchScreenReset = 6,
        TouchScreenInActivity = 7,
        ResetTouchScreen = 8,
        CommunicationReset = 9,
        CommunicationDetected = 10,
        ResetCommunicationsRouter = 11,
        KioskHealth_HardwareCorrectionStatsOffset = 1000
    }
}

namespace Brarito.Rental.Model.KioskClientService.Data
{
    using Brarito.Rental.Model.KioskEvents;

    /// <summary>
    /// The name an event's type is sent under, or its number when it has none.
    /// </summary>
    public static class KioskEventType
    {
        public static string GetName(int value)
        {
            return Enum.GetName(typeof(KioskEventTypes), value) ?? value.ToString();
        }
    }

    public static class KioskEventSubType
    {
        public static string GetName(int value)
        {
            return Enum.GetName(typeof(KioskEventSubTypes), value) ?? value.ToString();
        }
    }
}
