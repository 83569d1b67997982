namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// How the proxy reaches the kiosk services: .NET Remoting (the SOAP call of the preference page) or a
    /// form-encoded REST post.
    /// </summary>
    public enum KioskServicesProtocol
    {
        Remoting,
        Rest,
        SOAP = Remoting,
        RESTful = Rest
    }
}
