namespace Brarito.Rental.Model.Rental
{
	/// <summary>
	/// BrowseViewController.cs, IKioskClientServicePricing.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
