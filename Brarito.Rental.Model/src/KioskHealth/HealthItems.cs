/*
 * Contracts for the kiosk's separate health monitors. The health service, router and touch-screen
 * monitors extend IKioskHealthItem, so they can be started, stopped and restarted. The Arcus,
 * reader and view monitors only take event reports.
 */
namespace Brarito.Rental.Model.KioskHealth
{
    public interface IKioskHealthService : IKioskHealthItem
    {
        IKioskHealthItem AddHealthItem(IKioskHealthItem healthItem);
    }

    public interface IArcusHealth
    {
        void EventOccurred(string eventType);
    }

    public interface ICCReaderHealth
    {
        void EventOccurred(bool dataWasReceived, bool hasError);
    }

    public interface IEMVReaderHealth
    {
        bool ContactlessOffDueToDisconnectThresholdReached { get; }

        void SessionWasInTechnicalFallback(bool inFallback);

        void TrackCardReaderDisconnects();
    }

    public interface IRouterHealth : IKioskHealthItem
    {
        void PostActivity();

        void NoActivity();
    }

    public interface ITouchScreenHealth : IKioskHealthItem
    {
        void PostActivity();
    }

    public interface IViewHealth
    {
        /// <summary>
        /// All three arguments default to empty strings, so a bare call posts activity with no
        /// event details.
        /// </summary>
        void PostActivity(string viewEventType = "", string viewEventValue = "", string sessionId = "");
    }
}
