/*
 * Declares a callback signature that takes a list of process integers and returns a bool.
 */
using System.Collections.Generic;

namespace Brarito.ControlPanel.UI
{
    public delegate bool KillHandler(List<int> processes);
}
