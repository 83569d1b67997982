using System;
using System.Windows.Threading;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The message popup view. Each new model starts its timeout; StopTimer holds it, for example
    /// while another popup is on top, and ReenableTimer starts it again from the full timeout.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "MessagePopupViewUserControl")]
    public class MessagePopupViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        private readonly DispatcherTimer m_timer;

        public MessagePopupViewUserControl()
        {
            m_timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);
            m_timer.Tick += (sender, e) =>
            {
                m_timer.Stop();
                Model?.OnTimeOut?.Invoke();
            };
            DataContextChanged += (sender, e) => ReenableTimer();
        }

        private MessagePopupViewModel Model => DataContext as MessagePopupViewModel;

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.OnGetSpeechControl?.Invoke();
        }

        public void StopTimer()
        {
            m_timer.Stop();
        }

        public void ReenableTimer()
        {
            m_timer.Stop();
            if (Model != null && Model.TimeOut > 0)
            {
                m_timer.Interval = TimeSpan.FromMilliseconds(Model.TimeOut);
                m_timer.Start();
            }
        }
    }
}
