/*
 * Loads the option selection dialog markup and returns whatever speech control the bound dialog
 * view model's delegate produces.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The option selection dialog: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "OptionSelectionDialog")]
    public partial class OptionSelectionDialogUserControl : TextToSpeechUserControl, IWPFActor
    {
        public OptionSelectionDialogUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved from DataContext on each access; a null or differently typed DataContext yields
        /// null.
        /// </summary>
        private OptionSelectionDialogViewModel Model => DataContext as OptionSelectionDialogViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            // Yields null when no matching model is bound or its delegate is unset.
            return Model?.OnGetSpeechControl?.Invoke();
        }
    }
}
