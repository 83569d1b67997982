using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// Implementation of IHelpState
    /// </summary>
    public class HelpState : IHelpState
    {
        /// <summary>
        /// Gets or sets the currently displayed help document
        /// </summary>
        public HelpDocuments CurrentHelpDocument { get; set; }

        /// <summary>
        /// Starts at page 1 rather than 0. The setter does not check the range.
        /// </summary>
        private int m_currentHelpDocumentPage = 1;
        /// <summary>
        /// Gets or sets the currently displayed help document page
        /// </summary>
        public int CurrentHelpDocumentPage
        {
            get
            {
                return m_currentHelpDocumentPage;
            }
            set
            {
                m_currentHelpDocumentPage = value;
            }
        }
    }
}
