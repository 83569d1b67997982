/*
 * Holds the engine API base URL for the client classes.
 */
namespace KioskClientService.API.Services.KioskEngineApi
{
	public class KioskEngineApiBaseClient
	{
		/// <summary>
		/// Public static and not readonly, so assigning it changes the URL for every derived
		/// client.
		/// </summary>
		public static string KioskEngineApiBaseUrl = "http://localhost:9002";
	}
}
