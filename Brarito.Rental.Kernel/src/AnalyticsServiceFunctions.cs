/*
 * Exposes analytics recording to kernel scripts. Each function looks up the registered analytics
 * service through the service locator at call time and forwards its arguments, so nothing is
 * cached between calls. Where the code guards the lookup with null checks, a missing service turns
 * the call into a no-op. The one query returns a default instead of failing when the service is
 * absent.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Analytics;

namespace Brarito.Rental.Kernel
{
    public static class AnalyticsServiceFunctions
    {
        [KernelFunction(Name = "kernel.analyticsserviceaddauthtransactionInfo")]
        internal static void AnalyticsAddAuthTransactionInfo(string customerProfileNumber, string accountNumber, string transactionId, string sessionId)
        {
            var analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
            analyticsService?.AddAuthTransactionInfo(customerProfileNumber, accountNumber, transactionId, sessionId);
        }

        [KernelFunction(Name = "kernel.analyticsserviceaddropflowfalse")]
        internal static void AnalyticsAddROPFlowFalse()
        {
            var analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
            analyticsService?.AddROPFlowFalse();
        }

        [KernelFunction(Name = "kernel.analyticsserviceaddeventviewshown")]
        internal static void AddEventViewShown(string sessionId)
        {
            var analyticsService = ServiceLocator.Instance.GetService<IAnalyticsService>();
            var viewService = ServiceLocator.Instance.GetService<IViewService>();

            if (analyticsService is null) return;

            // The current view's analytics name comes from the view service. When that service is
            // missing, the null name is still passed to AddView.
            analyticsService.AddView(viewService?.GetCurrentViewAnalyticsName());
        }

        [KernelFunction(Name = "kernel.analyticsserviceaddbuttonpressevent")]
        internal static void AddButtonPressEvent(string name, string eventSubType = null)
        {
            ServiceLocator.Instance.GetService<IAnalyticsService>().AddButtonPressEvent(name, eventSubType);
        }

        [KernelFunction(Name = "kernel.analyticsserviceaddeventauthorization")]
        internal static void AddEventAuthorization(string sessionId, string type, bool online, bool? approved, bool? pickupValid)
        {
            // The nullable Approved and PickupValid values are copied into the record exactly as
            // given, nulls included.
            ServiceLocator.Instance.GetService<IAnalyticsService>()?.AddData(new AuthorizationData
            {
                AuthorizationType = type,
                Online = online,
                Approved = approved,
                PickupValid = pickupValid
            });
        }

        [KernelFunction(Name = "kernel.analyticsservicesessionexists")]
        internal static bool SessionExists(string sessionId)
        {
            // Reports false, not an error, when no analytics service is registered.
            return ServiceLocator.Instance.GetService<IAnalyticsService>()?.SessionExists(sessionId) ?? false;
        }
    }
}
