namespace Brarito.Rental.Model.Kiosk
{
	/// <summary>
	/// BrowseViewController.Filters.cs, MessagePopupViewController.cs, NewCartConfirmADAActionUpdateViewTextToSpeech.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
