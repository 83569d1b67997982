using System;
using System.Security;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.UI.ControllersLogic
{
    /// <summary>
    /// Checks the typed entry of a keyboard view and hands it to the view controller's actions.
    /// </summary>
    public class KeyboardLogic
    {
        public static Action StopIdleTimerAction { get; set; }

        public KeyboardLogic(KeyboardModel model)
        {
            Model = model;
        }

        public KeyboardModel Model { get; }
        public KeyboardInfo KeyboardInfo { get; set; }
        public KeyboardMode KeyboardMode { get; set; }
        public bool Instructions { get; set; }
        public int KeyboardTextMaxLength { get; set; }
        public Predicate<string> IsValidEntry { get; set; }
        public Func<string, string, bool> IsValidEntries { get; set; }
        public Action ForgotPasswordAction { get; set; }
        public Action CancelAction { get; set; }
        public Action<string> ContinueAction { get; set; }
        public Action<string, SecureString> ContinueCodeAction { get; set; }

        /// <summary>
        /// The text, and for a mode that also takes a code the code, must pass the entry rules
        /// the view was given; without rules any entry passes.
        /// </summary>
        public bool ValidateKeyboardText()
        {
            if (KeyboardMode == KeyboardMode.MergedEmailAndPassword)
            {
                return IsValidEntries == null || IsValidEntries(Model.KeyboardText, Model.KeyboardCode);
            }
            return IsValidEntry == null || IsValidEntry(Model.KeyboardText);
        }

        public void ContinueButtonExecute()
        {
            if (!ValidateKeyboardText())
            {
                return;
            }
            if (KeyboardMode == KeyboardMode.MergedEmailAndPassword)
            {
                var code = new SecureString();
                foreach (var character in Model.KeyboardCode ?? string.Empty)
                {
                    code.AppendChar(character);
                }
                code.MakeReadOnly();
                ContinueCodeAction?.Invoke(Model.KeyboardText, code);
            }
            else
            {
                ContinueAction?.Invoke(Model.KeyboardText);
            }
        }
    }
}
