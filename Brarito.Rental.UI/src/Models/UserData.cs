using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The user id and password typed into the control panel login, and where the authentication
    /// result goes.
    /// </summary>
    public class UserData
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public string StoreNumber { get; set; }
        public RemoteServiceCallback AuthenticationResultCallback { get; set; }
    }
}
