/*
 * Five markup-free views, each answering the speech-control request through a delegate on its own
 * view model type. A mismatched or missing model gives null. The remove-card view also starts
 * every model newly bound to it.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "IdleTimeoutMessageView")]
    public class IdleTimeoutMessageViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public override ISpeechControl GetSpeechControl()
        {
            // The cast runs on every call instead of being cached, so the current binding answers.
            // Other DataContext types give null.
            return (DataContext as IdleTimeoutMessageViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }

    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "RemoveCardView")]
    public class RemoveCardViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public RemoveCardViewUserControl()
        {
            // Each new DataContext that is a remove-card model is started with this control's
            // dispatcher. A null or other-typed new value starts nothing. Rebinding the same
            // instance raises no change and so starts nothing again.
            DataContextChanged += (sender, e) => (e.NewValue as RemoveCardViewModel)?.Start(Dispatcher);
        }

        public override ISpeechControl GetSpeechControl()
        {
            // The model is looked up from the current DataContext, not from the value seen when
            // the binding changed.
            return (DataContext as RemoveCardViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }

    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ZipCodeView")]
    public class ZipCodeViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public override ISpeechControl GetSpeechControl()
        {
            return (DataContext as ZipCodeViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }

    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "HelpViewUserControl")]
    public class HelpViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public override ISpeechControl GetSpeechControl()
        {
            return (DataContext as HelpViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }

    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ReservationDetailsView")]
    public class ReservationDetailsView : TextToSpeechUserControl, IWPFActor
    {
        public override ISpeechControl GetSpeechControl()
        {
            return (DataContext as ReservationDetailsViewModel)?.OnGetSpeechControl?.Invoke();
        }
    }
}
