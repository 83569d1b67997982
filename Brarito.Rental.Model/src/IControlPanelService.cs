/*
 * Holds the name of the signed-in control panel user, readable and settable.
 */
namespace Brarito.Rental.Model
{
    public interface IControlPanelService
    {
        string LoggedInUser { get; set; }
    }
}
