using System;
using System.Windows.Threading;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The remove-card view: it asks the controller again and again whether the card is out, and
    /// raises CardNeverRemoved when Timeout milliseconds pass with the card still in.
    /// </summary>
    public class RemoveCardViewModel
    {
        private DispatcherTimer m_timeoutTimer;
        private Dispatcher m_dispatcher;

        public string TitleText { get; set; }
        public int Timeout { get; set; }
        public bool CardHasBeenRemoved { get; set; }
        public Action<RemoveCardViewModel> StartCardRemovedYetCheck { get; set; }
        public Action CardNeverRemoved { get; set; }
        public Action ContinueAction { get; set; }
        public Action StopTimeOutTimerAction { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        /// <summary>
        /// Starts the timeout and the first check; called by the view once it shows this model.
        /// </summary>
        public void Start(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
            m_timeoutTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(Timeout), DispatcherPriority.Normal, (sender, e) =>
            {
                m_timeoutTimer.Stop();
                CardNeverRemoved?.Invoke();
            }, dispatcher);
            StopTimeOutTimerAction = () => m_timeoutTimer.Stop();
            m_timeoutTimer.Start();
            StartCardRemovedYetCheck?.Invoke(this);
        }

        /// <summary>
        /// A card still in (false) asks again; once it is out, or the view is gone (true), the
        /// checks stop.
        /// </summary>
        public void ProcessCardRemovedCheckResult(bool cardRemoved)
        {
            if (!cardRemoved && m_timeoutTimer != null && m_timeoutTimer.IsEnabled)
            {
                m_dispatcher.BeginInvoke(new Action(() => StartCardRemovedYetCheck?.Invoke(this)), DispatcherPriority.Background);
            }
        }
    }
}
