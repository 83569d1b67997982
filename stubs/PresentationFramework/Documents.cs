// Stand-in for WPF's fixed document sequence (System.Windows.Documents; WPF is not on Mono): what an XPS package
// stand-in hands to the planogram view, holding no pages.
namespace System.Windows.Documents
{
    public class FixedDocumentSequence : IDocumentPaginatorSource
    {
    }
}
