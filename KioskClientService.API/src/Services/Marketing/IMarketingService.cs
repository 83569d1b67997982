/*
 * Declares a call that sends an email confirmation payload and returns the confirmation response.
 */
using KioskClientService.API.Models;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Marketing
{
    public interface IMarketingService
    {
        Task<EmailConfirmationResponse> EmailConfirmation(EmailConfirmationPayload payload);
    }
}
