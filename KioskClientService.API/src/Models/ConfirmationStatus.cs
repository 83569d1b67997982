/*
 * Combined subscribed and confirmed states for a customer, with DoNotShow as the default zero
 * value.
 */
namespace KioskClientService.API.Models
{
    public enum ConfirmationStatus
    {
        DoNotShow,
        SubscribedConfirmed,
        SubscribedNotConfirmed,
        NotSubscribedConfirmed,
        NotSubscribedNotConfirmed,
        NewCustomer
    }
}
