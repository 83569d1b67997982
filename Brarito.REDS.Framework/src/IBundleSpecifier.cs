using System;

namespace Brarito.REDS.Framework
{
    /// <summary>
    /// Names one resource bundle: its name, its kind and its version.
    /// </summary>
    public interface IBundleSpecifier
    {
        string Name { get; }
        string Type { get; }
        Version Version { get; }
    }
}
