using System;
using System.ComponentModel;
using Brarito.Rental.UI;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The control panel login view: its title and error, whether the login button is enabled,
    /// and the actions behind its buttons.
    /// </summary>
    public class LoginModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string m_title;
        private string m_errorMessage;
        private bool m_enableLogin = true;

        public string Title
        {
            get { return m_title; }
            set { m_title = value; OnPropertyChanged(nameof(Title)); }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); }
        }

        public bool EnableLogin
        {
            get { return m_enableLogin; }
            set { m_enableLogin = value; OnPropertyChanged(nameof(EnableLogin)); }
        }

        public UserData UserData { get; set; }
        public Action CancelAction { get; set; }
        public Action ContinueAction { get; set; }
        public Action<UserData> AuthenticateAction { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public DynamicRoutedCommand ContinueButtonCommand { get; set; }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
