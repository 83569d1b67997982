/*
 * Registers the profile-data and shopping-cart engine API clients as scoped services, one instance
 * per dependency-injection scope.
 */
using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.KioskEngineApi
{
	public static class KioskEngineApiExtensions
	{
		public static IServiceCollection AddKioskEngineApiService(
			this IServiceCollection services)
		{
			return services
				.AddScoped<IKioskEngineApiProfileDataClient, KioskEngineApiProfileDataClient>()
				.AddScoped<IKioskEngineApiShoppingCartClient, KioskEngineApiShoppingCartClient>();
		}
	}
}
