using System.Windows.Controls;

namespace Brarito.Controls
{
    /// <summary>
    /// A button drawn as a bordered field, such as the email entry of a keyboard view.
    /// </summary>
    public class BorderButton : Button
    {
    }
}
