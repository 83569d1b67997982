/*
 * Rendering options as bit flags that combine with |; each value is its own power of two, and None
 * is zero.
 */
using System;

namespace Brarito.KioskEngine.ComponentModel
{
    [Flags]
    public enum RenderOptionFlags
    {
        None = 0,
        AutoSize = 1,
        AutoSizeWidth = 2,
        IgnoreSize = 4,
        PreserveAspectRatio = 8,
        Sharpen = 16,
        ResourceError = 32,
        Error = 64
    }
}
