using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Data
{
    public interface IKioskClientServiceData
    {
        Task KioskVersions(int kioskId, IDictionary<string, string> versions);

        Task KioskStatistics(int kioskId, IDictionary<string, string> statistics);

        Task KioskProperties(int kioskId, IDictionary<string, string> properties);
    }
}
