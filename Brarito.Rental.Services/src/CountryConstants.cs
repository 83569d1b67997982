/*
 * Holds culture names per country: an English default and a French or Spanish alternate.
 */
namespace Brarito.Rental.Services
{
	public static class CountryConstants
	{
		public const string DEFAULT_CULTURE_CANADA = "en-CA";
		public const string ALTERNATE_CULTURE_CANADA = "fr-CA";
		public const string DEFAULT_CULTURE_US = "en-US";
		public const string ALTERNATE_CULTURE_US = "es-MX";
	}
}
