using System;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The control panel login view: its title and error, whether the login button is enabled,
    /// and the actions behind its buttons.
    /// </summary>
    public class LoginModel : ObservableModel
    {
        private string m_title;
        private string m_errorMessage;
        private bool m_enableLogin = true;

        public string Title
        {
            get { return m_title; }
            set { Set(ref m_title, value); }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { Set(ref m_errorMessage, value); }
        }

        public bool EnableLogin
        {
            get { return m_enableLogin; }
            set { Set(ref m_enableLogin, value); }
        }

        public UserData UserData { get; set; }
        public Action CancelAction { get; set; }
        public Action ContinueAction { get; set; }
        public Action<UserData> AuthenticateAction { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }
    }
}
