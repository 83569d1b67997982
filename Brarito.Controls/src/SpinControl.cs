using System.Windows.Controls;

namespace Brarito.Controls
{
    /// <summary>
    /// The busy indicator that a view shows while it waits.
    /// </summary>
    public class SpinControl : ProgressBar
    {
        public SpinControl()
        {
            IsIndeterminate = true;
        }
    }
}
