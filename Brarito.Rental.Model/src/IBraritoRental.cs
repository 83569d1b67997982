/*
 * Controls the rental application: setup, start, session restart with an optional context,
 * maintenance mode for card reader faults, an unremoved chip, and an active-session check.
 */
namespace Brarito.Rental.Model
{
    public interface IBraritoRental
    {
        void SetupTheRentalApplication();

        void StartTheRentalApplication();

        /// <summary>
        /// The session context defaults to null, and clearAudioDeviceConnected defaults to true.
        /// </summary>
        void CloseOpenSessionAndStartNewRentalSession(string newSessionContext = null, bool clearAudioDeviceConnected = true);

        void EnterMaintenanceModeBecauseOfDisconnectedCardReader();

        void EnterMaintenanceModeBecauseOfTamperedCardReader();

        void HandleUnremovedChipInCardReader();

        bool IsRentalSessionActive();
    }
}
