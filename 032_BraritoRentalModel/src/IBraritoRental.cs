namespace Brarito.Rental.Model
{
    public interface IBraritoRental
    {
        void SetupTheRentalApplication();

        void StartTheRentalApplication();

        void CloseOpenSessionAndStartNewRentalSession(string newSessionContext, bool clearAudioDeviceConnected = true);

        void EnterMaintenanceModeBecauseOfDisconnectedCardReader();

        void EnterMaintenanceModeBecauseOfTamperedCardReader();

        void HandleUnremovedChipInCardReader();

        bool IsRentalSessionActive();
    }
}
