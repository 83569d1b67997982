// Stand-in for WPF's document source type (System.Windows.Documents; WPF is not on Mono) that the planogram view's
// model holds: the type loads, and no page is ever given.
namespace System.Windows.Documents
{
    public interface IDocumentPaginatorSource
    {
    }
}
