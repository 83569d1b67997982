// Stand-in for WPF's input types (System.Windows.Input; WPF is not on Mono) that the rental controllers name in
// their fields, and the visibility they set: the types load, and no input ever comes.
namespace System.Windows.Input
{
    public delegate void NotifyInputEventHandler(object sender, NotifyInputEventArgs e);

    public class NotifyInputEventArgs : EventArgs
    {
    }
}

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
