/*
 * Bundles the profile, cache, kiosk, local and reservation data instances as settable properties
 * of one IDataServiceInstance object, so callers reach every data area through it.
 */
using Brarito.ProductLookupCatalog;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskData;
using Brarito.Rental.Model.Local;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Reservation;

namespace Brarito.Rental.Data
{
  public class DataServiceInstance : IDataServiceInstance
  {
    /// <summary>
    /// Each property stays null until something assigns it; nothing here checks that it has been
    /// set.
    /// </summary>
    public IProfileDataInstance ProfileDataInstance { get; set; }

    public ICacheDataInstance CacheDataInstance { get; set; }

    public IKioskDataInstance KioskDataInstance { get; set; }

    public ILocalDataInstance LocalDataInstance { get; set; }

    public IReservationDataInstance ReservationDataInstance { get; set; }
  }
}
