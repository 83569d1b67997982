/*
 * Supplies the session-start action names as compile-time string constants, listed alphabetically.
 * Being const, each value is copied into every assembly that uses it, so a changed value takes
 * effect there only after that code is rebuilt.
 */
namespace Brarito.Rental.Model.Session
{
	/// <summary>
	/// Names of the user actions that can start a session; each value is its constant's name.
	/// </summary>
	public static class SessionStartTriggerActionConstants
	{
		/// <summary>
		/// Each value equals its identifier, for example ZeroTouch is "ZeroTouch", and a new entry
		/// must keep that rule.
		/// </summary>
		public const string ADAModeButtonClicked = "ADAModeButtonClicked";
		public const string AddProductCarouselButtonClicked = "AddProductCarouselButtonClicked";
		public const string AddProductToCart = "AddProductToCart";
		public const string BluRayBannerClicked = "BluRayBannerClicked";
		public const string CollectionsBannerClicked = "CollectionsBannerClicked";
		public const string CollectionsCarouselClicked = "CollectionsCarouselClicked";
		public const string GamesBannerClicked = "GamesBannerClicked";
		public const string LanguageButtonClicked = "LanguageButtonClicked";
		public const string PickupReservation = "PickupReservation";
		public const string ProductCarouselClicked = "ProductCarouselClicked";
		public const string ShowBrowseView = "ShowBrowseView";
		public const string ShowHelpView = "ShowHelpView";
		public const string ShowReturnView = "ShowReturnView";
		public const string ShowStartViewFromScreenSaver = "ShowStartViewFromScreenSaver";
		public const string SignOut = "SignOut";
		public const string TitleRollupOverlayCancelClicked = "TitleRollupOverlayCancelClicked";
		public const string TurnOffBurnInViewButtonClicked = "TurnOffBurnInViewButtonClicked";
		public const string ZeroTouch = "ZeroTouch";
	}
}
