/*
 * Holds the popup's text and its Continue command.
 */
namespace Brarito.FMA.Models
{
    public class PopupMessageViewModel
    {
        public string MessageText { get; set; }
        public Brarito.Rental.UI.DynamicRoutedCommand ContinueCommand { get; set; }
    }
}
