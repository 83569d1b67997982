using Microsoft.Extensions.DependencyInjection;

namespace KioskClientService.API.Services.Loyalty
{
	public static class LoyaltyServiceExtensions
	{
		public static IServiceCollection AddLoyaltyService(
			this IServiceCollection services)
		{
			// Scoped, so one instance per request shares that request's configuration snapshot.
			return services.AddScoped<ILoyaltyService, LoyaltyService>();
		}
	}
}
