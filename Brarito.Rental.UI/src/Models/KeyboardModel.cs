using System;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.ControllersLogic;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// What a keyboard view shows: the typed text and code, the key states and the texts of the
    /// current mode. Changes reach a view already bound to the model.
    /// </summary>
    public class KeyboardModel : ObservableModel
    {
        public KeyboardLogic Logic { get; set; }
        public Func<ISpeechControl> ProcessGetSpeechControl { get; set; }

        private string m_keyboardText = string.Empty;
        private string m_keyboardCode = string.Empty;
        private string m_keyboardError;
        private bool m_keyEmailMode;
        private bool m_keyboardCapLock;
        private bool m_controlTextMode = true;
        private double m_messageTextSize;
        private string m_titleText, m_messageText, m_marketingText, m_emailPromptText, m_codePromptText;
        private string m_backButtonText, m_spaceButtonText, m_clearButtonText, m_symbolsButtonText;
        private string m_forgotPasswordButtonText, m_emailButtonText, m_passwordButtonText, m_cancelButtonText, m_continueButtonText;

        public string KeyboardText { get => m_keyboardText; set => Set(ref m_keyboardText, value); }
        public string KeyboardCode { get => m_keyboardCode; set => Set(ref m_keyboardCode, value); }
        public string KeyboardError { get => m_keyboardError; set => Set(ref m_keyboardError, value); }
        public bool KeyEmailMode { get => m_keyEmailMode; set => Set(ref m_keyEmailMode, value); }
        public bool KeyboardCapLock { get => m_keyboardCapLock; set => Set(ref m_keyboardCapLock, value); }

        /// <summary>
        /// True while the keys type into the text (email) field, false while they type the code.
        /// </summary>
        public bool ControlTextMode { get => m_controlTextMode; set => Set(ref m_controlTextMode, value); }
        public double MessageTextSize { get => m_messageTextSize; set => Set(ref m_messageTextSize, value); }
        public string TitleText { get => m_titleText; set => Set(ref m_titleText, value); }
        public string MessageText { get => m_messageText; set => Set(ref m_messageText, value); }
        public string MarketingText { get => m_marketingText; set => Set(ref m_marketingText, value); }
        public string EmailPromptText { get => m_emailPromptText; set => Set(ref m_emailPromptText, value); }
        public string CodePromptText { get => m_codePromptText; set => Set(ref m_codePromptText, value); }
        public string BackButtonText { get => m_backButtonText; set => Set(ref m_backButtonText, value); }
        public string SpaceButtonText { get => m_spaceButtonText; set => Set(ref m_spaceButtonText, value); }
        public string ClearButtonText { get => m_clearButtonText; set => Set(ref m_clearButtonText, value); }
        public string SymbolsButtonText { get => m_symbolsButtonText; set => Set(ref m_symbolsButtonText, value); }
        public string ForgotPasswordButtonText { get => m_forgotPasswordButtonText; set => Set(ref m_forgotPasswordButtonText, value); }
        public string EmailButtonText { get => m_emailButtonText; set => Set(ref m_emailButtonText, value); }
        public string PasswordButtonText { get => m_passwordButtonText; set => Set(ref m_passwordButtonText, value); }
        public string CancelButtonText { get => m_cancelButtonText; set => Set(ref m_cancelButtonText, value); }
        public string ContinueButtonText { get => m_continueButtonText; set => Set(ref m_continueButtonText, value); }

        /// <summary>
        /// The field the keys type into when the view opens: the text field, unless the text is
        /// already filled in for a mode that also asks for a code.
        /// </summary>
        public bool InitControlTextMode()
        {
            ControlTextMode = Logic?.KeyboardMode != Controls.KeyboardMode.MergedEmailAndPassword || string.IsNullOrEmpty(KeyboardText);
            return ControlTextMode;
        }
    }
}
