using System.Windows.Controls;

namespace Brarito.Rental.UI.Controls.Animations
{
    /// <summary>
    /// The busy spinner of the staff screens; it turns while IsAnimated is set.
    /// </summary>
    public class SpinnerUserControl : UserControl
    {
        private readonly ProgressBar m_progress = new ProgressBar { Width = 100, Height = 10 };

        public SpinnerUserControl()
        {
            Content = m_progress;
        }

        public bool IsAnimated
        {
            get { return m_progress.IsIndeterminate; }
            set { m_progress.IsIndeterminate = value; }
        }
    }
}
