namespace Brarito.Rental.Model
{
    /// <summary>
    /// One kiosk event of the health reports, sent as JSON in a list.
    /// </summary>
    public partial class KioskEvent
    {
        /// <summary>
        /// The event types as NewEvent takes them.
        /// </summary>
        public static class EventTypes
        {
            public const int Hardware = (int)KioskEvents.KioskEventTypes.Hardware;
            public const int Communications = (int)KioskEvents.KioskEventTypes.Communications;
        }

        public static class EventIds
        {
            public const int TouchScreenReset = (int)KioskEvents.KioskEventSubTypes.TouchScreenReset;
            public const int TouchScreenInActivity = (int)KioskEvents.KioskEventSubTypes.TouchScreenInActivity;
            public const int ResetTouchScreen = (int)KioskEvents.KioskEventSubTypes.ResetTouchScreen;
            public const int CommunicationReset = (int)KioskEvents.KioskEventSubTypes.CommunicationReset;
            public const int CommunicationDetected = (int)KioskEvents.KioskEventSubTypes.CommunicationDetected;
            public const int ResetCommunicationsRouter = (int)KioskEvents.KioskEventSubTypes.ResetCommunicationsRouter;
        }
    }
}
