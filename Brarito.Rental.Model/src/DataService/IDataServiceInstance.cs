/*
 * Groups the five data instances the data service works over (profile, cache, kiosk, local and
 * reservation), each with a setter so a holder can replace any one independently.
 */
using Brarito.Rental.Model.Cache;
using Brarito.Rental.Model.KioskData;
using Brarito.Rental.Model.Local;
using Brarito.Rental.Model.Profile;
using Brarito.Rental.Model.Reservation;

namespace Brarito.Rental.Model.DataService
{
    public interface IDataServiceInstance
    {
        IProfileDataInstance ProfileDataInstance { get; set; }

        ICacheDataInstance CacheDataInstance { get; set; }

        IKioskDataInstance KioskDataInstance { get; set; }

        ILocalDataInstance LocalDataInstance { get; set; }

        IReservationDataInstance ReservationDataInstance { get; set; }
    }
}
