namespace Brarito.Rental.Model.View
{
	/// <summary>
	/// BrowseViewController.Menu.cs imports this namespace but uses none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
