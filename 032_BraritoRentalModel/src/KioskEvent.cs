namespace Brarito.Rental.Model
{
    /// <summary>
    /// One kiosk event of the health reports, sent as JSON in a list.
    /// </summary>
    public partial class KioskEvent
    {
    }
}
