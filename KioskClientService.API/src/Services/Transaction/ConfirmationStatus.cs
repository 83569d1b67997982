/*
 * Confirmation states. DontShow is 0 and the rest count up from 1 to NewCustomer at 5.
 */
namespace KioskClientService.API.Services.Transaction
{
    public enum ConfirmationStatus
    {
        DontShow = 0,
        SubscribedConfirmed = 1,
        SubscribedNotConfirmed,
        NotSubscribedConfirmed,
        NotSubscribedNotConfirmed,
        NewCustomer
    }
}
