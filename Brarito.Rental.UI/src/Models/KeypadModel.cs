using System;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A numeric keypad: its key presses go to the handlers of the view controller.
    /// </summary>
    public class KeypadModel
    {
        public event Action<string> OnNumberButtonClicked;
        public event Action OnClearAllButtonClicked;
        public event Action OnBackButtonClicked;

        public string ClearAllButtonText { get; set; }
        public string BackButtonText { get; set; }

        public void ProcessOnNumberButtonClicked(string key)
        {
            OnNumberButtonClicked?.Invoke(key);
        }

        public void ProcessOnClearAllButtonClicked()
        {
            OnClearAllButtonClicked?.Invoke();
        }

        public void ProcessOnBackButtonClicked()
        {
            OnBackButtonClicked?.Invoke();
        }
    }
}
