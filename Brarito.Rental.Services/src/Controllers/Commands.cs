using Brarito.Rental.UI;

// In the controllers' own namespace: there, Commands names this class and not the
// Brarito.Rental.Services.Commands namespace.
namespace Brarito.Rental.Services.Controllers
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
