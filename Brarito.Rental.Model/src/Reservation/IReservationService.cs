using System.Threading.Tasks;
using Brarito.Rental.Model.UpdateClientService.Reservation;

namespace Brarito.Rental.Model.Reservation
{
    /// <summary>
    /// Online reservations held at this kiosk, served to the engine API, and the kiosk's
    /// registration with the reservation broker.
    /// </summary>
    public interface IReservationService
    {
        Task<GetReservationServiceStatusResponse> GetReservationServiceStatus();

        Task<GetReservationsResponse> GetReservations();

        Task<GetReservableTitlesResponse> GetReservableTitles();

        Task<CreateReservationResponse> CreateReservation(ReservationRequest reservationRequest);

        Task<CancelReservationResponse> CancelReservation(string referenceNumber);

        void RegisterWithAWSBrokerService();

        Task<IRegisterWithBrokerServiceResponse> RegisterWithAWSBrokerServiceAsync();

        Task<IUnregisterFromBrokerServiceResponse> UnRegisterFromAWSBrokerServiceAsync(UnRegisterFromBrokerServiceReason reason);
    }
}
