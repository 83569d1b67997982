namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Reservation
{
  using System.Collections.Generic;

  /// <summary>
  /// The details of a reservation that the reservations page shows: the titles rented before and the card ids.
  /// </summary>
  public class ReservationDetails
  {
    public string ReferenceNumber { get; set; }

    public List<int> HistoryTitleIds { get; set; }

    public List<string> CreditCardIds { get; set; }

    public List<string> GiftCardIds { get; set; }
  }
}
