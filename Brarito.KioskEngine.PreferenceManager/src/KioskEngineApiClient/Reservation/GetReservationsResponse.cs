/*
 * Describes a list of reservations returned by the API, each with a hashed card ID, a GUID, a
 * reference number and its details.
 */
using System;
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Reservation
{
  using System.Collections.Generic;
  using Brarito.KioskEngine.ComponentModel;

  public class GetReservationsResponse : ApiServiceBaseResponse<List<Reservation>>
  {
  }

  public class Reservation
  {
    public string HashedCardId { get; set; }

    public Guid Id { get; set; }

    public string ReferenceNumber { get; set; }

    public ReservationDetails ReservationDetails { get; set; }
  }
}
