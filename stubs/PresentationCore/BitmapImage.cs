// Stand-in for WPF's BitmapImage (System.Windows.Media.Imaging; WPF is not on Mono): the image the engine's bitmap
// cache hands to WPF views, holding its source stream. Nothing is decoded or drawn here.
using System.IO;

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
