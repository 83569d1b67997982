using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using System;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// Holds the text, image and OK callback for the reservation-not-found message; the consumer
    /// fills every member.
    /// </summary>
    public class ReservationNotFoundViewModel
    {
        public Action OnOkButtonClick { get; set; }
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string OkButtonText { get; set; }
        public string ImageName { get; set; }

        /// <summary>
        /// this property can be set by the consumer to let the app know the given action occurred
        /// </summary>
        public bool ActionExecuted { get; set; }
        /// <summary>
        /// this property is meant for the consumer to give the library access to the current SpeechControl
        /// </summary>
        public Func<ISpeechControl> OnGetSpeechControl;

        public void ProcessOkButtonClick()
        {
            // Does nothing when no handler has been assigned, so the OK button is harmless before
            // the consumer wires it up.
            OnOkButtonClick?.Invoke();
        }

    }
}
