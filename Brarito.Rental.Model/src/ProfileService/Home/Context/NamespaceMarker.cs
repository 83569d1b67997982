namespace Brarito.Rental.Model.ProfileService.Home.Context
{
	/// <summary>
	/// PurchaseFormatSelectionPopupViewController.cs imports this namespace but uses none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
