using System.Collections.Generic;

namespace Brarito.REDS.Framework
{
    /// <summary>
    /// One named facet of a resource (for example "content") with its properties.
    /// </summary>
    public interface IAspect
    {
        IDictionary<string, string> Properties { get; }
    }
}
