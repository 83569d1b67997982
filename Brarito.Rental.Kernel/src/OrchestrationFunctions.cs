/*
 * Exposes static OrchestrationService operations to Lua as kernel functions. Most of them register
 * a Lua-supplied delegate, such as the pricing-set change, idle timer, new session, vend steps or
 * localization reload, and pass it straight through; the service keeps it and decides when to call
 * it. The rest start view analytics, reload pricing, check the reserved barcodes in the shopping
 * cart, or commit the cart. There is no null check or exception handling here, so errors from the
 * service reach the Lua caller.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services;
using System;

namespace Brarito.Rental.Kernel
{
    /// <summary>
    /// Provides orchestration kernel functions to the global LUA interpreter.
    /// </summary>
    public static class OrchestrationFunctions
    {
        /// <summary>
        /// Both strings are forwarded unchanged to start the view-analytics record.
        /// </summary>
        [KernelFunction(Name = "kernel.view_analytics_start")]
        internal static void ViewAnalyticsStart(string userTriggerAction, string sessionType)
        {
            OrchestrationService.CreateStartViewAnalytics(userTriggerAction, sessionType);
        }

        /// <summary>
        /// Hands the Lua callback to the service, which calls it when the pricing set changes.
        /// </summary>
        [KernelFunction(Name = "kernel.register_pricing_service")]
        internal static void RegisterPricingService(Action pricingSetChangeCallback)
        {
            OrchestrationService.RegisterPricingService(pricingSetChangeCallback);
        }

        [KernelFunction(Name = "kernel.register_idle_timer_expire_session_callback")]
        internal static void RegisterIdleTimerExpireSessionCallback(Action idleTimerExpireSessionCallback)
        {
            OrchestrationService.RegisterIdleTimerExpireSessionCallback(idleTimerExpireSessionCallback);
        }

        [KernelFunction(Name = "kernel.register_start_new_rental_session_callback")]
        internal static void RegisterStartNewRentalSessionCallback(Action startNewRentalSessionCallback)
        {
            OrchestrationService.RegisterStartNewRentalSessionCallback(startNewRentalSessionCallback);
        }

        [KernelFunction(Name = "kernel.register_start_idle_timer_callback")]
        internal static void RegisterStartIdleTimerCallback(Action startIdleTimerCallback)
        {
            OrchestrationService.RegisterStartIdleTimerCallback(startIdleTimerCallback);
        }

        [KernelFunction(Name = "kernel.register_localization_reload_callback")]
        internal static void RegisterLocalizationReloadCallback(Action callback)
        {
            OrchestrationService.RegisterLocalizationReloadCallback(callback);
        }

        [KernelFunction(Name = "kernel.register_finish_vend_callback")]
        internal static void RegisterFinishVendCallback(Action finishVendCallback)
        {
            OrchestrationService.RegisterFinishVendCallback(finishVendCallback);
        }

        [KernelFunction(Name = "kernel.register_preposition_vend_callback")]
        internal static void RegisterPrepositionVendCallback(Action prepositionVendCallback)
        {
            OrchestrationService.RegisterPrepositionVendCallback(prepositionVendCallback);
        }

        [KernelFunction(Name = "kernel.register_preposition_vend_abort_callback")]
        internal static void RegisterPrepositionVendAbortCallback(Action prepositionVendAbortCallback)
        {
            OrchestrationService.RegisterPrepositionVendAbortCallback(prepositionVendAbortCallback);
        }

        /// <summary>
        /// Unlike the other registrations, this delegate returns a bool, so the service can ask Lua
        /// whether the vend job has finished.
        /// </summary>
        [KernelFunction(Name = "kernel.register_is_vend_job_completed_callback")]
        internal static void RegisterIsVendJobCompletedCallback(Func<bool> isVendJobCompleteCallback)
        {
            OrchestrationService.RegisterIsVendJobCompletedCallback(isVendJobCompleteCallback);
        }

        /// <summary>
        /// Triggers a pricing reload on the service.
        /// </summary>
        [KernelFunction(Name = "kernel.reload_pricing_service")]
        internal static void ReloadPricingService()
        {
            OrchestrationService.ReloadPricingService();
        }

        /// <summary>
        /// The answer comes straight from the service and is returned unchanged to Lua.
        /// </summary>
        [KernelFunction(Name = "kernel.does_shopping_cart_contain_all_reserved_barcodes")]
        internal static bool DoesShoppingCartContainAllReservedBarcodes()
        {
            return OrchestrationService.DoesShoppingCartContainAllReservedBarcodes();
        }

        [KernelFunction(Name = "kernel.shopping_cart_commit")]
        internal static void ShoppingCartCommit(string sessionId, string reason, string shouldEndAndSave)
        {
            // bool.TryParse accepts "true" or "false" in any letter case, with surrounding spaces.
            // Any other value, including null or "yes", leaves the flag false, so the cart is
            // committed without the end-and-save option.
            bool safe = false;
            bool.TryParse(shouldEndAndSave, out safe);
            OrchestrationService.ShoppingCartCommit(sessionId, reason, safe);
        }
    }
}
