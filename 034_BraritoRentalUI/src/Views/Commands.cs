namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The commands of the standard view buttons; the controller of the view on screen registers
    /// their handlers.
    /// </summary>
    public static class Commands
    {
        public static readonly DynamicRoutedCommand CancelButtonCommand = new DynamicRoutedCommand();
        public static readonly DynamicRoutedCommand ContinueButtonCommand = new DynamicRoutedCommand();
        public static readonly DynamicRoutedCommand OtherButtonCommand = new DynamicRoutedCommand();
    }
}
