// The rental services (033) import these namespaces of the engine but use none of their types; a type in each
// makes the namespace exist.
namespace Brarito.KioskEngine.Environment.Messages { internal static class NamespaceMarker { } }
namespace Brarito.KioskEngine.Environment.InstrumentationData { internal static class NamespaceMarker { } }
