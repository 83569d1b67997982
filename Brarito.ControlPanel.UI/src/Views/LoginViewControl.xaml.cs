/*
 * Code-behind for the control panel login view, which turns button presses and key releases into
 * changes and commands on a LoginModel fetched from the view. Pressing login disables login on the
 * model and hands the entered id and password to the model's continue command, while closing runs
 * its cancel command with no argument. Key releases in either field clear a shown error message.
 * When the login button's enabled state changes, a filled-in form drives the close button and
 * spinner, and an incomplete one sets an error message. Each handler does nothing to the model
 * when GetModel returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Models;

namespace Brarito.ControlPanel.UI.Views
{
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ControlPanelLoginView")]
    public partial class LoginViewControl
    {
        public LoginViewControl()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the named elements used by VisibleHasChanged
            // already exist.
            this.InitVisibilityHasChanged();
        }

        protected override void VisibleHasChanged()
        {
            if (this.IsVisible)
            {
                this.SetFocus(this.UserIdElem);
            }
        }
        
        private void LoginButton_Pressed(object sender, RoutedEventArgs e)
        {
            var model = GetModel<LoginModel>();
            if (model != null)
            {
                // EnableLogin is cleared before the command is invoked, and with a null model
                // neither step runs, so nothing is submitted.
                model.EnableLogin = false;
                InvokeRoutedCommand(model.ContinueButtonCommand, new UserData { Id = this.UserIdElem.Text, Password = this.PasswordElem.Password });
            }
        }

        private void CloseButton_Pressed(object sender, RoutedEventArgs e)
        {
            var model = GetModel<LoginModel>();
            if (model != null)
            {
                InvokeRoutedCommand(model.CancelButtonCommand, null);
            }
        }

        private void ClearErrorMessage()
        {
            // Checks the displayed error text rather than the model, so the model is written only
            // while a message is showing.
            if (!string.IsNullOrEmpty(this.ErrorTextElem.Text))
            {
                var model = GetModel<LoginModel>();
                if (model != null)
                {
                    model.ErrorMessage = "";
                }
            }
        }

        private void UserIdElem_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.ClearErrorMessage();
        }

        private void PasswordElem_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.ClearErrorMessage();
        }


        private void LoginButtonElem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both fields must hold non-blank text, so a password of only spaces counts as missing
            // and leads to the error branch.
            if (!(string.IsNullOrWhiteSpace(this.UserIdElem.Text) || string.IsNullOrWhiteSpace(this.PasswordElem.Password)))
            {
                this.CloseButtonElem.IsEnabled = this.LoginButtonElem.IsEnabled;
                // The spinner shows exactly while login is disabled: a disabled login button gives
                // a disabled close button and a Visible spinner.
                this.SpinElem.Visibility = this.LoginButtonElem.IsEnabled ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                var model = GetModel<LoginModel>();
                if (model != null)
                {
                    // In this branch the close button and spinner keep their current state.
                    model.ErrorMessage = "Please enter UserName and Password";
                }
            }
        }
    }
}
