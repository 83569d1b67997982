/*
 * Holds the shared base address that the derived client classes use when generating their
 * requests.
 */
using Brarito.Core;
using Brarito.Rental.Services.App;
using System.Net.Http;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient
{
	public class KioskClientServiceBaseClient
	{
		protected static string KioskClientServiceBaseUrl = "http://localhost:9001";
	}
}
