using System.Windows.Media.Imaging;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The maintenance view: its texts and background, and the timer counting the minutes the
    /// kiosk stays in maintenance.
    /// </summary>
    public class MaintenanceViewModel
    {
        public string Title { get; set; }
        public string TextLine1 { get; set; }
        public string TextLine2 { get; set; }
        public string TextLine3 { get; set; }
        public string Footnote { get; set; }
        public string StoreNumberText { get; set; }
        public string ZipCodeText { get; set; }
        public string ErrorCodeText { get; set; }
        public BitmapImage BackgroundImage { get; set; }
        public ITimer MaintenanceTimer { get; set; }
        public int MinutesInMaintenance { get; set; }
    }
}
