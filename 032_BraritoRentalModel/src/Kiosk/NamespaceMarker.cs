namespace Brarito.Rental.Model.Kiosk
{
	/// <summary>
	/// BrowseViewController.4.cs, MessagePopupViewController.cs, NewCartConfirmADAActionUpdateViewTextToSpeech.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
