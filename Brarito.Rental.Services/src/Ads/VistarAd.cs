/*
 * Holds an ad's data and loads its picture on demand from the file path in ImageName. The picture
 * is converted to a WPF BitmapImage through an IBitmapCacheService taken from the service locator.
 * Load failures are logged and leave Image null.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Ads;
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
namespace Brarito.Rental.Services.Ads
{
    public class VistarAd : IVistarAd, IAd
    {
        private BitmapImage _image;

        public string ImageName { get; set; }

        public int? MinimumDisplay { get; set; }

        public BitmapImage Image
        {
            get
            {
                // A load is tried only while nothing is cached. A failed load, or a missing cache
                // service, leaves _image null, so the next read tries again.
                if (this._image == null && !string.IsNullOrEmpty(this.ImageName))
                {
                    try
                    {
                        System.Drawing.Image image = System.Drawing.Image.FromFile(this.ImageName);
                        IBitmapCacheService service = ServiceLocator.Instance.GetService<IBitmapCacheService>();
                        // When no IBitmapCacheService is registered, the property returns null
                        // even though the file was read.
                        this._image = service != null ? service.ToBitmapImage(image) : (BitmapImage)null;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log(
                            $"Error in VistarAd.Image.  Unable to load image {ImageName} {ex}");
                    }
                }
                return this._image;
            }
        }

        public string AdvertisementId { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public VistarAd()
        {
        }
    }
}
