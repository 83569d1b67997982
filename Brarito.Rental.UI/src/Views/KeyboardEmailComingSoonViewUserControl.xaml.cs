/*
 * A keyboard view in CommingSoonEmail mode: the constructor hands that mode to its keys and
 * registers the keys and text field with KeyboardControl, and the continue handler runs the base
 * continue step.
 */
using System.Windows;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The keyboard email coming soon view: its view model's texts, lists and buttons.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "KeyboardEmailComingSoonView")]
    public partial class KeyboardEmailComingSoonViewUserControl : KeyboardControl, IWPFActor
    {
        public KeyboardEmailComingSoonViewUserControl()
        {
            KeyboardMode = KeyboardMode.CommingSoonEmail;
            // KeyboardElem and TextElem are created by InitializeComponent, so they are touched
            // only after it.
            InitializeComponent();
            KeyboardElem.KeyboardMode = KeyboardMode;
            InitKeyboardUserControl(KeyboardElem, TextElem);
        }

        private KeyboardModel Model => DataContext as KeyboardModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl?.Invoke();
        }

        /// <summary>
        /// The call with no arguments resolves to the base ContinueTouched, not to this handler, so
        /// it does not recurse.
        /// </summary>
        private void ContinueTouched(object sender, RoutedEventArgs e)
        {
            ContinueTouched();
        }
    }
}
