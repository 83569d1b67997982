namespace Brarito.Rental.Model.ConfigProvider
{
	/// <summary>
	/// BaseViewController.cs, ComingSoonViewController.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
