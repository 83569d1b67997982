using System.Windows.Controls;

namespace Brarito.Controls
{
    /// <summary>
    /// The grid that the control panel's layout is drawn on.
    /// </summary>
    public class GridExt : Grid
    {
    }
}
