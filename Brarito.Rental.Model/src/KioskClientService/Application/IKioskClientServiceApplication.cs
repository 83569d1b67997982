/*
 * Declares Start and End, each asynchronous and yielding a bool.
 */
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Application
{
    public interface IKioskClientServiceApplication
    {
        Task<bool> Start();

        Task<bool> End();
    }
}
