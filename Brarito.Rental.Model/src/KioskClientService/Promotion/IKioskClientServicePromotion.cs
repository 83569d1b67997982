/*
 * Validates a promotion code for a kiosk under a caller-supplied Guid and returns an untyped
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Promotion
{
    public interface IKioskClientServicePromotion
    {
        Task<IDictionary<string, object>> ValidatePromotionCode(Guid guid, string code, long kioskId);
    }
}
