namespace Brarito.Rental.Model.ClassOfTrade
{
	/// <summary>
	/// TitleRollupUtilities.cs, VendViewController.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
