using System;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The parameter of the control panel login view; Model keeps the view's model across
    /// reconfigures.
    /// </summary>
    public class LoginInfo
    {
        public Action<UserData> AuthenticateAction { get; set; }
        public Action CancelAction { get; set; }
        public Action ContinueAction { get; set; }
        public LoginModel Model { get; set; }
    }
}
