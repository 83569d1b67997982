using Brarito.Rental.UI;

namespace Brarito.FMA.Models
{
    /// <summary>
    /// The field maintenance menu: the planograms, and closing the field maintenance application.
    /// </summary>
    public class MainMenuViewModel
    {
        public DynamicRoutedCommand SelectPlanogramCommand { get; set; }
        public DynamicRoutedCommand CloseCommand { get; set; }
    }
}
