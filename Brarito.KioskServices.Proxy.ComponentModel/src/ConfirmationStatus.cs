namespace Brarito.KioskServices.Proxy.ComponentModel
{
    /// <summary>
    /// A customer's e-mail subscription and confirmation as the authorize route answers it (the kiosk client
    /// service's numbering, 0 to 5), and the proxy's own NotVisited and Unconfirmed.
    /// </summary>
    public enum ConfirmationStatus
    {
        DontShow,
        SubscribedConfirmed,
        SubscribedNotConfirmed,
        NotSubscribedConfirmed,
        NotSubscribedNotConfirmed,
        NewCustomer,
        NotVisited,
        Unconfirmed
    }
}
