namespace Brarito.Core.AuditService
{
    /// <summary>
    /// Callers import this namespace but use none of its types; this keeps the namespace present.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
