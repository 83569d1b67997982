/*
 * Which help document is open, and which page of it is shown.
 */
namespace Brarito.Rental.Model.Session
{
	public interface IHelpState
	{
		HelpDocuments CurrentHelpDocument { get; set; }
		int CurrentHelpDocumentPage { get; set; }
	}
}
