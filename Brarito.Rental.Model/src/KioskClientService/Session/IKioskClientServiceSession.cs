using System;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Session
{
    public interface IKioskClientServiceSession
    {
        Task<bool> Start(SessionType sessionType);

        Task<bool> End();

        bool Create(Guid kioskSessionId);
    }

    /// <summary>
    /// Sent to the kiosk client service by name.
    /// </summary>
    public enum SessionType
    {
        Unknown,
        Browse,
        Search,
        PersonalizedOffers
    }
}
