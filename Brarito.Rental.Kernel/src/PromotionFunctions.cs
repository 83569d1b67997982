using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services;

namespace Brarito.Rental.Kernel
{
    /// <summary>
    /// Provides common kernel functions to the global LUA interpreter for the Promotions service.
    /// </summary>
    public static class PromotionFunctions
    {
        /// <summary>
        /// Acts on the shared PromotionService instance, so it clears the promotion for every
        /// caller, not just this script.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_promotion_clear_promotion")]
        internal static void ClearPromotion()
        {
            PromotionService.Instance.ClearPromotion();
        }
    }
}
