/*
 * Holds the help screen's state: the loaded XPS document, the current 1-based page number and the
 * selected help document. It also holds the button list, the per-document info keyed by document,
 * and the texts. Setting XpsDocument also announces a new HelpDocumentPageCount. Setting
 * CurrentHelpDocument or CurrentHelpDocumentPage raises both PropertyChanged and the matching
 * event. CurrentPageText pulls the readable text of that page out of the document's fixed-page
 * tree. The Process methods are called by the view and forward each button press to the event of
 * the same purpose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The help view: the document shown and its page, the buttons that pick a document, and the
    /// texts. Changing the document or page tells the subscribers.
    /// </summary>
    public class HelpViewModel : ObservableModel
    {
        public delegate void HelpDocumentChangedHandler(HelpDocuments helpDocument);
        public delegate void HelpDocumentPageChangedHandler(int pageNumber);
        public delegate void HelpPaddleButtonPressed(string source);

        /// <summary>
        /// One entry of HelpDocumentInfoList, looked up by its HelpDocuments key; it holds the
        /// names, titles, visibility and analytics name of that document.
        /// </summary>
        public class HelpDocumentInfo
        {
            public string DocumentName { get; set; }
            public string DefaultDocumentName { get; set; }
            public string Title { get; set; }
            public string AbeTitle { get; set; }
            public bool Visible { get; set; }
            public string AnalyticsButtonName { get; set; }
        }

        public event HelpDocumentChangedHandler OnHelpDocumentChanged;
        public event HelpDocumentPageChangedHandler OnHelpDocumentPageChanged;
        public event HelpDocumentChangedHandler OnHelpDocumentButtonPress;
        public event HelpPaddleButtonPressed OnHelpPaddleButtonPressed;
        public event Action OnGoBack;
        public event Action OnBraritoLogoCommand;

        private HelpDocuments m_currentHelpDocument;
        /// <summary>
        /// Page numbers are 1-based, so a new model starts on the first page; CurrentPageText
        /// treats any value below 1 as no page.
        /// </summary>
        private int m_currentHelpDocumentPage = 1;
        private XpsDocument m_xpsDocument;
        private string m_titleText;
        private bool m_showContactText;

        public string BackButtonText { get; set; }
        public string CloseButtonText { get; set; }
        public string ContactText { get; set; }
        public string PageCounterText { get; set; }
        public string StoreNumberLabel { get; set; }
        public string StoreNumberText { get; set; }
        public ObservableCollection<HelpButtonData> ButtonList { get; set; }
        public Dictionary<HelpDocuments, HelpDocumentInfo> HelpDocumentInfoList { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public string TitleText { get => m_titleText; set => Set(ref m_titleText, value); }
        public bool ShowContactText { get => m_showContactText; set => Set(ref m_showContactText, value); }

        public XpsDocument XpsDocument
        {
            get { return m_xpsDocument; }
            set
            {
                Set(ref m_xpsDocument, value);
                // HelpDocumentPageCount is computed from the document and has no setter of its
                // own, so this notice is what makes a bound page counter refresh when another
                // document is loaded.
                OnPropertyChanged(nameof(HelpDocumentPageCount));
            }
        }

        public HelpDocuments CurrentHelpDocument
        {
            get { return m_currentHelpDocument; }
            set
            {
                // Set assigns and notifies without comparing, so assigning the same document again
                // still raises PropertyChanged and OnHelpDocumentChanged.
                Set(ref m_currentHelpDocument, value);
                OnHelpDocumentChanged?.Invoke(value);
            }
        }

        public int CurrentHelpDocumentPage
        {
            get { return m_currentHelpDocumentPage; }
            set
            {
                // The value is neither checked nor clamped against the page count: any integer is
                // stored and sent to subscribers.
                Set(ref m_currentHelpDocumentPage, value);
                OnHelpDocumentPageChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Recomputed on each access from the current XpsDocument; it is null when there is no
        /// document or no fixed document sequence.
        /// </summary>
        private DocumentPaginator Paginator => XpsDocument?.GetFixedDocumentSequence()?.DocumentPaginator;

        /// <summary>
        /// 0 when no document is loaded.
        /// </summary>
        public int HelpDocumentPageCount => Paginator?.PageCount ?? 0;

        /// <summary>
        /// The text of the current page, its glyph runs joined by spaces; empty without a page.
        /// </summary>
        public string CurrentPageText
        {
            get
            {
                var paginator = Paginator;
                // Out-of-range pages yield empty text rather than an exception; with 3 pages, page
                // 0 or page 4 both return empty.
                if (paginator == null || CurrentHelpDocumentPage < 1 || CurrentHelpDocumentPage > paginator.PageCount)
                {
                    return string.Empty;
                }
                // The paginator is zero-based, so page 1 is index 0 and page 3 is index 2; a page
                // whose visual is not a FixedPage gives empty text.
                var page = paginator.GetPage(CurrentHelpDocumentPage - 1).Visual as FixedPage;
                // The runs appear in tree order; runs "Insert" and "card" become "Insert card".
                return page == null ? string.Empty : string.Join(" ", FindGlyphs(page).Select(glyphs => glyphs.UnicodeString));
            }
        }

        /// <summary>
        /// Pre-order depth-first walk of the logical tree: each Glyphs element is yielded before
        /// anything nested under it. Children that are not dependency objects are skipped by
        /// OfType.
        /// </summary>
        private static IEnumerable<Glyphs> FindGlyphs(System.Windows.DependencyObject parent)
        {
            foreach (var child in System.Windows.LogicalTreeHelper.GetChildren(parent).OfType<System.Windows.DependencyObject>())
            {
                if (child is Glyphs glyphs)
                {
                    yield return glyphs;
                }
                foreach (var descendant in FindGlyphs(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// This and the following Process methods only raise their event, so a press does nothing
        /// while no handler is attached.
        /// </summary>
        public void ProcessGoBack()
        {
            OnGoBack?.Invoke();
        }

        public void ProcessBraritoLogo()
        {
            OnBraritoLogoCommand?.Invoke();
        }

        public void ProcessHelpDocumentButtonPress(HelpDocuments helpDocument)
        {
            OnHelpDocumentButtonPress?.Invoke(helpDocument);
        }

        public void ProcessHelpPaddleButtonPressed(string source)
        {
            OnHelpPaddleButtonPressed?.Invoke(source);
        }
    }

    public class HelpButtonData
    {
        public string ButtonText { get; set; }
        public HelpDocuments DocumentToShow { get; set; }
        public bool IsEnabled { get; set; }
    }
}
