namespace Brarito.Rental.Model.Configuration
{
    /// <summary>
    /// Some parts import this namespace but use none of its types; this type makes the namespace
    /// exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
