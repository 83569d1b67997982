/*
 * Keeps the name of the logged-in user behind the control-panel service interface.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.Rental.Services
{
    public class ControlPanelService : IControlPanelService
    {
        public string LoggedInUser { get; set; }
    }
}
