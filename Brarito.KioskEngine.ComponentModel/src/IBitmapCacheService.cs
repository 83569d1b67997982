using System.Drawing;
using System.Windows.Media.Imaging;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Images kept in memory by name.
    /// </summary>
    public interface IBitmapCacheService
    {
        Image GetImage(string name);
        Image RegisterImage(string name, byte[] content);
        Image RegisterThumbnailImage(string name, string thumbName, int width, int height);

        /// <summary>
        /// Drops images until at most maximumItems remain; returns how many were dropped.
        /// </summary>
        int TrimCache(int maximumItems);

        /// <summary>
        /// Converts a drawing image for use in WPF views.
        /// </summary>
        BitmapImage ToBitmapImage(Image image);

        /// <summary>
        /// The WPF image registered under name, or null.
        /// </summary>
        BitmapImage GetBitmapImage(string name);

        /// <summary>
        /// Keeps the encoded image content as a WPF image under name (replacing one of that name) and returns it.
        /// </summary>
        BitmapImage RegisterBitmapImage(string name, byte[] content);
    }
}
