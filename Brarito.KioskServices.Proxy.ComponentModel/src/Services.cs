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
