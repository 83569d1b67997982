namespace Brarito.KioskServices.Proxy.ComponentModel
{
    public interface IAuthenticationServices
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
