using Brarito.Core.Policy;
using System.Security;
using System.Windows;

namespace Brarito.ControlPanel.UI
{
    /// <summary>
    /// Application layer
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
