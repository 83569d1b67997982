namespace Brarito.KioskServices.Proxy.ComponentModel
{
    public interface IAuthenticationServices : Brarito.Rental.Model.Authentication.IAuthenticationServices
    {
    }

    public interface IMerchantServices
    {
    }

    public interface IPersonalizationServices
    {
    }

    public interface IHealthServicesBroadcast
    {
    }
}

// The merchant services proxy (031) imports this namespace but uses none of its types; a type in it makes the
// namespace exist.
namespace Brarito.KioskServices.Proxy.ComponentModel.Loyalty { internal static class NamespaceMarker { } }
