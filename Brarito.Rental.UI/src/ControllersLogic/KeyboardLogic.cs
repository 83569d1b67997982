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

        private bool m_textMode = true;

        /// <summary>
        /// Starts typing into the text (not the code) and answers that mode.
        /// </summary>
        public bool InitControlTextMode()
        {
            m_textMode = true;
            return m_textMode;
        }

        public bool GetControlTextMode()
        {
            return m_textMode;
        }

        /// <summary>
        /// True types into the text, false into the code (the password of a merged e-mail and password entry).
        /// </summary>
        public void SetControlTextMode(bool textMode)
        {
            m_textMode = textMode;
        }

        /// <summary>
        /// Adds the key's characters to the field typed into, up to its maximum length (none when 0).
        /// </summary>
        public void KeyButtonCommand_Execute(string key)
        {
            string current = (m_textMode ? Model.KeyboardText : Model.KeyboardCode) ?? string.Empty;
            string added = current + (Model.KeyboardCapLock ? key?.ToUpper() : key);
            if (KeyboardTextMaxLength > 0 && added.Length > KeyboardTextMaxLength)
                return;
            SetField(added);
        }

        /// <summary>
        /// An e-mail domain ("@...") or ".com" key adds its text like a key.
        /// </summary>
        public void DomainButtonCommand_Execute(string domain)
        {
            KeyButtonCommand_Execute(domain);
        }

        public void DotComButtonCommand_Execute(string dotCom)
        {
            KeyButtonCommand_Execute(dotCom);
        }

        public void BackButtonCommand_Execute()
        {
            string current = (m_textMode ? Model.KeyboardText : Model.KeyboardCode) ?? string.Empty;
            if (current.Length > 0)
                SetField(current.Substring(0, current.Length - 1));
        }

        public void ClearButtonCommand_Execute()
        {
            SetField(string.Empty);
        }

        public void CancelButtonCommand_Execute()
        {
            CancelAction?.Invoke();
        }

        private void SetField(string value)
        {
            if (m_textMode)
                Model.KeyboardText = value;
            else
                Model.KeyboardCode = value;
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
