namespace Brarito.Rental.Model.KioskSignin
{
	/// <summary>
	/// AuthenticationServicesExtensions.cs imports this namespace but uses none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
