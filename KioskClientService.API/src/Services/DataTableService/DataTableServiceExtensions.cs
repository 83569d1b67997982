/*
 * Registers DataTableService as the scoped IDataTableService, which gives each
 * dependency-injection scope its own instance.
 */
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.DataTableService
{
    public static class DataTableServiceExtensions
    {
        public static IServiceCollection AddDataTableService(this IServiceCollection services)
        {
            return services.AddScoped<IDataTableService, DataTableService>();
        }
    }
}
