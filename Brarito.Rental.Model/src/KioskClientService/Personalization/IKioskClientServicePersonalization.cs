/*
 * Declares the personalization sub-service's interface, which has no members.
 */
namespace Brarito.Rental.Model.KioskClientService.Personalization
{
    public interface IKioskClientServicePersonalization
    {
    }
}
