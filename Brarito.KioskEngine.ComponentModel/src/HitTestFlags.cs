/*
 * Bit flags for hit testing; Enabled | Rect has the value 3.
 */
using System;

namespace Brarito.KioskEngine.ComponentModel
{
    [Flags]
    public enum HitTestFlags
    {
        None = 0,
        Enabled = 1,
        Rect = 2
    }
}
