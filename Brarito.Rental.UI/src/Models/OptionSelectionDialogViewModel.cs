/*
 * Holds the texts, width, cancel command and option buttons of a selection dialog. The speech
 * control is fetched on demand through a delegate rather than kept as a field.
 */
using System;
using System.Collections.ObjectModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    public class OptionSelectionDialogViewModel
    {
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string CancelButtonText { get; set; }
        public DynamicRoutedCommand CancelCommand { get; set; }
        public ObservableCollection<ButtonData> ButtonData { get; set; }
        public double DialogWidth { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }
    }
}
