/*
 * Declares promotion code validation from either a full payload or just the code string. Both
 * return the same result wrapped in APIResponse.
 */
using KioskClientService.API.App;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Promotion
{
    public interface IPromotionService
    {
        Task<APIResponse<PromotionCodeValidationResponse>> ValidatePromotionCode(PromotionCodeValidationPayload payload);
        Task<APIResponse<PromotionCodeValidationResponse>> ValidatePromotionCode(string code);
    }
}
