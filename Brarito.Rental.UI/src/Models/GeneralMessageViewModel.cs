namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The message of the general message view and whether the idle timer stops while it shows.
    /// </summary>
    public class GeneralMessageViewModel
    {
        public string MessageText { get; set; }
        public bool DisableIdleTimerOnEnter { get; set; }
        public bool EnableIdleTimerOnLeave { get; set; }
    }
}
