using System;
using System.Security;
using Brarito.Rental.UI.ControllersLogic;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The parameter of a keyboard view: its mode, the starting text, the entry rules and the
    /// actions of its buttons. The model and logic are kept here while the view is closed.
    /// </summary>
    public class KeyboardInfo
    {
        public KeyboardMode KeyboardMode { get; set; }
        public string KeyboardText { get; set; }
        public string KeyboardCode { get; set; }
        public SignInCancelButtonTypes SignInCancelButtonType { get; set; }
        public int MaxLength { get; set; }
        public string ErrorMessage { get; set; }
        public bool KeepKeyboardTextOnInitialErrorMessage { get; set; }
        public Predicate<string> IsValidEntry { get; set; }
        public Func<string, string, bool> IsValidEntries { get; set; }
        public Action CancelAction { get; set; }
        public Action<string> ContinueAction { get; set; }
        public Action<string, SecureString> ContinueCodeAction { get; set; }
        public Action ForgotPasswordAction { get; set; }
        public KeyboardModel keyboardModel { get; set; }
        public KeyboardLogic keyboardLogic { get; set; }
    }
}
