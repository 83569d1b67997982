/*
 * Describes the reply to a reservation request: the base response's content carries a status, an
 * error message and the results for each item.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Reservation
{
  using System.Collections.Generic;
  using Brarito.KioskEngine.ComponentModel;
  using Brarito.Rental.Model.Reservation;

  public class CreateReservationResponse : ApiServiceBaseResponse<ReservationRequestResult>
  {
  }

  public class ReservationRequestResult
  {
    public ReservationRequestStatus Status { get; set; }

    public string ErrorMessage { get; set; }

    public List<ReservationRequestResultItem> Items { get; set; }
  }
}
