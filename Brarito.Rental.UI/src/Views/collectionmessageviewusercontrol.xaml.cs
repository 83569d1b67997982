/*
 * Shows a collection message dialog and enforces its timeout. When the DataContext becomes a
 * CollectionMessageModel, that model's TimeOut, in milliseconds, arms a DispatcherTimer. The first
 * of a tick, a command or a public StopTimer call disables the timer, and only a tick then calls
 * ProcessTimeOut on the model. The cancel, see-all and collection-selected handlers stop the timer
 * before forwarding to the model, so a choice made just before the deadline does not also raise a
 * timeout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Views
{

	[ThemedControl(ThemeName = "Brarito Classic", ControlName = "CollectionMessageView")]
	public partial class CollectionMessageViewUserControl: TextToSpeechUserControl
	{
		public CollectionMessageViewUserControl()
		{
            InitializeComponent();
            // Runs after InitializeComponent because the named buttons and collection controls are
            // assigned there.
            ApplyTheme();
        }

        private void ApplyTheme()
        {
			var theme = Core.ServiceLocator.Instance.GetService<IThemeService>()?.CurrentTheme;
            theme?.SetStyle(SeeAllCollectionsButton);
			theme?.SetStyle(CancelButton);
			theme?.SetStyle(DisplayCollection1);
			theme?.SetStyle(DisplayCollection2);
		}

        private readonly object m_lockObject = new object();

        private int m_timeout;
        private DispatcherTimer m_dispatcherTimer;
        /// <summary>
        /// Set once the timer has been stopped; it makes StopTimer act only the first time after
        /// each TimeOut assignment.
        /// </summary>
        private bool m_timerDisabled;

        private int TimeOut
        {
            get
            {
                return m_timeout;
            }
            // Each assignment re-arms the timer: it clears the disabled flag, stops any old timer
            // and builds a new one. For example, 30000 gives a 30-second interval; 0 builds a
            // timer that is never started.
            set
            {
                m_timeout = value;
                m_timerDisabled = false;
                if (m_dispatcherTimer != null)
                {
                    m_dispatcherTimer.Stop();
                }
                m_dispatcherTimer = new DispatcherTimer() { Interval = new TimeSpan(m_timeout * TimeSpan.TicksPerMillisecond) };
                m_dispatcherTimer.Tick += TimerTick;
                if (m_timeout > 0)
                {
                    m_dispatcherTimer.Start();
                }
            }
        }
        public void StopTimer()
        {
            StopTimer(false);
        }

        private void TimerTick(Object sender, EventArgs e)
        {
            StopTimer(true);
        }
        /// <summary>
        /// The lock makes the check-and-set of m_timerDisabled atomic, and the model is called
        /// after leaving the lock so its handler never runs while the lock is held.
        /// </summary>
        private void StopTimer(bool executeTimeoutEvent)
        {
            bool doTimeout = false;
            lock (m_lockObject)
            {
                m_dispatcherTimer?.Stop();
                if (!m_timerDisabled)
                {
                    m_timerDisabled = true;
                    if (executeTimeoutEvent)
                    {
                        doTimeout = true;
                    }
                }
            }
            if (doTimeout)
            {
                // Like the command handlers, this call skips a missing model.
                CollectionMessageModel?.ProcessTimeOut();
            }
        }

        #region ICommand Handleers
        private CollectionMessageModel CollectionMessageModel
        {
            get
            {
                return DataContext as CollectionMessageModel;
            }
        }
        private void CancelDialogCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StopTimer(false);
            CollectionMessageModel?.PrcoessCancelDialog();
        }
        private void MoreCollectionsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StopTimer(false);
            CollectionMessageModel?.ProcessSeeAllCollections();
        }
        private void BrowseItemSelectedCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StopTimer(false);

            // The chosen item comes from the DataContext of the element that raised the command;
            // if it is not an IBrowseItemModel, the selection is ignored even though the timer is
            // already stopped.
            IBrowseItemModel browseItemModel = (e?.OriginalSource as FrameworkElement)?.DataContext as IBrowseItemModel;
            if (browseItemModel != null)
            {
                CollectionMessageModel.ProcessCollectionSelected(browseItemModel, e.Parameter);
            }
        }

        #endregion
        /// <summary>
        /// Fires for each new model and restarts the timer with that model's TimeOut; a DataContext
        /// of another type leaves the current timer running.
        /// </summary>
        private void TextToSpeechUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CollectionMessageModel != null)
            {
                TimeOut = CollectionMessageModel.TimeOut;
            }
        }
    }
}
