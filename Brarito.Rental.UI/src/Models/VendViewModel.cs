using System.Windows.Media.Imaging;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The animation the vend view plays while discs are served.
    /// </summary>
    public enum VendViewType
    {
        NoAnimation,
        Disc,
        DiscDivider,
        DiscDividerSingleCharge
    }

    /// <summary>
    /// The vend view: its texts, the animation, and the banner ad shown meanwhile.
    /// </summary>
    public class VendViewModel
    {
        public VendViewType VendType { get; set; }
        public string TitleText1 { get; set; }
        public string MessageText1 { get; set; }
        public string MessageText2 { get; set; }
        public string MessageText3 { get; set; }
        public bool IsPickup { get; set; }
        public bool IsSignedIn { get; set; }
        public BitmapImage BannerImage { get; set; }
        public IAdImpression AdImpression { get; set; }
    }
}
