namespace Brarito.Rental.Model.Cart
{
	/// <summary>
	/// BrowseViewController.cs, MessagePopupViewController.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
