// Stand-in for WPF's XPS package reader (System.Windows.Xps.Packaging.XpsDocument; WPF is not on Mono): the type
// the engine's resource bundle service hands out, and the planogram view reads, opening nothing. XPS pages are not
// shown here: its document sequence has none.
using System.IO;
using System.Windows.Documents;

namespace System.Windows.Xps.Packaging
{
    public class XpsDocument
    {
        public XpsDocument(string path, FileAccess packageAccess)
        {
        }

        public FixedDocumentSequence GetFixedDocumentSequence()
        {
            return new FixedDocumentSequence();
        }

        public void Close()
        {
        }
    }
}
