namespace Brarito.Rental.Model.Config
{
	/// <summary>
	/// The kiosk health settings import this namespace but use none of its types; this type
	/// makes the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
