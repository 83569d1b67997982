namespace Brarito.Rental.Model.States
{
	/// <summary>
	/// BaseMessageProcessorService.cs, UploadDiscImageService.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
