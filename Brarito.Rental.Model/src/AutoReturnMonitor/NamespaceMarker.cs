namespace Brarito.Rental.Model.AutoReturnMonitor
{
	/// <summary>
	/// BrowseViewController.MiniCart.cs imports this namespace but uses none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
