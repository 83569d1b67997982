/*
 * Registers the planogram service and its sync job with the dependency injection container as
 * scoped, so each scope gets one instance.
 */
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.Planograms
{
    public static class PlanogramExtensions
    {
        public static IServiceCollection AddPlanogramService(this IServiceCollection services)
        {
            // Each method returns the same collection, so startup code can chain the calls.
            return services.AddScoped<IPlanogramService, PlanogramService>();
        }
        public static IServiceCollection AddSyncPlanogramsJob(this IServiceCollection services)
        {
            return services.AddScoped<SyncPlanogramsJob>();
        }
    }
}
