using System;
using System.Windows.Media.Imaging;

namespace Brarito.Rental.UI.Views.Constants
{
    /// <summary>
    /// The stock box art shown for a product without its own. The art is not in the first commit:
    /// each image is a blank placeholder.
    /// </summary>
    public static class Images
    {
        public static BitmapImage MovieMissingBoxArt => Load("movie-missing-box-art.png");
        public static BitmapImage GameMissingBoxArt => Load("game-missing-box-art.png");
        public static BitmapImage BraritoPlusBoxArt => Load("brarito-plus-box-art.png");

        internal static BitmapImage Load(string fileName)
        {
            return new BitmapImage(new Uri("pack://Application:,,,/Brarito.Rental.UI;component/Assets/Images/" + fileName));
        }
    }

    /// <summary>
    /// The maintenance view backgrounds by severity (blank placeholders).
    /// </summary>
    public static class MaintenanceViewBackgroundImages
    {
        public static BitmapImage GreenBackground => Images.Load("maintenance-green-background.png");
        public static BitmapImage OrangeBackground => Images.Load("maintenance-orange-background.png");
        public static BitmapImage RedBackground => Images.Load("maintenance-red-background.png");
    }

    /// <summary>
    /// A game's sub-platform, by the id of the rental data's SubPlatform table.
    /// </summary>
    public enum SubPlatforms
    {
    }

    /// <summary>
    /// The sub-platform logo of a game (a blank placeholder for every sub-platform).
    /// </summary>
    public static class SubPlatformImages
    {
        public static BitmapImage GetSubPlatformImage(SubPlatforms subPlatform) => Images.Load("sub-platform.png");
    }
}
