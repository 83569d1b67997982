using System.Collections.ObjectModel;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The parameter of the option selection dialog: its texts, its option buttons and the cancel
    /// command.
    /// </summary>
    public class OptionSelectionDialogInfo
    {
        public string ViewAnalyticsName { get; set; }
        public string ViewAnalyticsContext { get; set; }
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string CancelButtonText { get; set; }
        public DynamicRoutedCommand CancelCommand { get; set; }
        public ObservableCollection<ButtonData> ButtonData { get; set; } = new ObservableCollection<ButtonData>();
    }
}
