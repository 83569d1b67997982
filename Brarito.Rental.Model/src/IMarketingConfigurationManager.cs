/*
 * Read-only marketing switches that gate game, Blu-ray and collection displays and ads, plus two
 * integer settings for the collections pop-up.
 */
namespace Brarito.Rental.Model
{
	public interface IMarketingConfigurationManager
	{
		bool ShowGameBanner { get; }
		bool ShowBlurayBrowse { get; }
		bool ShowCollections { get; }
		bool ShowCollectionsBanner { get; }
		bool ShowCollectionsPopUp { get; }
		int CollectionsPopUpTimer { get; }
		int CollectionsPopUpPaddleClicks { get; }
		bool EnableMarketingAds { get; }
    }
}
