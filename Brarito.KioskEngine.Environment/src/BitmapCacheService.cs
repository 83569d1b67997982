using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The images the views draw, by name, in the order they were registered; the oldest go first when the cache
    /// is trimmed.
    /// </summary>
    public class BitmapCacheService : IBitmapCacheService
    {
        private readonly List<KeyValuePair<string, Image>> m_images = new List<KeyValuePair<string, Image>>();
        private readonly Dictionary<string, BitmapImage> m_bitmapImages = new Dictionary<string, BitmapImage>();

        public Image GetImage(string name)
        {
            lock (m_images)
                return m_images.FirstOrDefault(i => i.Key == name).Value;
        }

        public Image RegisterImage(string name, byte[] content)
        {
            return Register(name, Image.FromStream(new MemoryStream(content)));
        }

        /// <summary>
        /// A thumbnail of the cached image (or, when none is cached, the active bundle's bitmap) under thumbName;
        /// null when there is no such image.
        /// </summary>
        public Image RegisterThumbnailImage(string name, string thumbName, int width, int height)
        {
            Image image = GetImage(name) ?? ServiceLocator.Instance.GetService<IResourceBundleService>()?.GetBitmap(name);
            return image == null ? null : Register(thumbName, new Bitmap(image, width, height));
        }

        /// <summary>
        /// Removes the oldest images beyond maximumItems; the number removed.
        /// </summary>
        public int TrimCache(int maximumItems)
        {
            lock (m_images)
            {
                int removed = System.Math.Max(0, m_images.Count - maximumItems);
                m_images.RemoveRange(0, removed);
                return removed;
            }
        }

        public BitmapImage ToBitmapImage(Image image)
        {
            var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            return bitmap;
        }

        public BitmapImage GetBitmapImage(string name)
        {
            lock (m_bitmapImages)
                return m_bitmapImages.TryGetValue(name, out BitmapImage image) ? image : null;
        }

        public BitmapImage RegisterBitmapImage(string name, byte[] content)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(content);
            bitmap.EndInit();
            lock (m_bitmapImages)
                m_bitmapImages[name] = bitmap;
            return bitmap;
        }

        private Image Register(string name, Image image)
        {
            lock (m_images)
            {
                m_images.RemoveAll(i => i.Key == name);
                m_images.Add(new KeyValuePair<string, Image>(name, image));
            }
            return image;
        }
    }
}
