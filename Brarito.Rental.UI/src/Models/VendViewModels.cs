using System;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The note shown when a title vends on several discs; CallbackExecuted lets only the first
    /// okay count.
    /// </summary>
    public class MultiDiscVendViewModel
    {
        public event Action OkayButtonAction;

        public string HeaderText { get; set; }
        public string ProductListText { get; set; }
        public string GrabDiscsText { get; set; }
        public string NoteHeaderText { get; set; }
        public string NoteBodyText { get; set; }
        public string DiscVendText { get; set; }
        public string NumberOfDiscsText { get; set; }
        public string OkayButtonText { get; set; }
        public bool CallbackExecuted { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public void ProcessOkayButtonClick()
        {
            OkayButtonAction?.Invoke();
        }
    }

    /// <summary>
    /// The details of a reservation being picked up, with the multi-disc note when one of its
    /// titles vends on several discs.
    /// </summary>
    public class ReservationDetailsViewModel
    {
        public event Action OkayButtonAction;

        public string HeaderText { get; set; }
        public string BodyText { get; set; }
        public Visibility MDVVisibility { get; set; }
        public string DiscVendText { get; set; }
        public string NoteHeaderText { get; set; }
        public string NoteBodyText { get; set; }
        public string ReturnWarningText { get; set; }
        public string OkayButtonText { get; set; }
        public Visibility OkayButtonVisibility { get; set; }
        public bool CallbackExecuted { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public void ProcessOkayButtonClick()
        {
            OkayButtonAction?.Invoke();
        }
    }
}
