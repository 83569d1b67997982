// Stand-in for WPF's XPS package reader (System.Windows.Xps.Packaging.XpsDocument; WPF is not on Mono): the type
// the engine's resource bundle service hands out, opening nothing. XPS pages are not shown here.
using System.IO;

namespace System.Windows.Xps.Packaging
{
    public class XpsDocument
    {
        public XpsDocument(string path, FileAccess packageAccess)
        {
        }
    }
}
