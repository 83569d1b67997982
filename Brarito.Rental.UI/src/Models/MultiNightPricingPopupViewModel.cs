/*
 * Holds the texts and visibility of the four buttons of the pricing popup, along with the title
 * and pricing records they belong to. The view calls a Process method on each press, and that
 * method raises the matching event. All properties are plain auto-properties without change
 * notices, so they are set before the popup is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The popup choosing one night, several nights or buying a title; each button has two text
    /// lines.
    /// </summary>
    public class MultiNightPricingPopupViewModel
    {
        /// <summary>
        /// Being events, they accept several handlers and each one runs on a press; a handler that
        /// is never removed stays attached for later presses of this model.
        /// </summary>
        public event Action OnOneNightButtonClicked;
        public event Action OnMultiNightButtonClicked;
        public event Action OnBuyButtonClicked;
        public event Action OnCancelButtonClicked;

        public ITitleProduct TitleProduct { get; set; }
        public IList<IPricingRecord> PricingRecords { get; set; }
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string DisclaimerText { get; set; }
        /// <summary>
        /// Text1 and Text2 are the first and second line of a button; the multi-night and buy
        /// buttons follow the same pairing.
        /// </summary>
        public string OneNightButtonText1 { get; set; }
        public string OneNightButtonText2 { get; set; }
        /// <summary>
        /// Each choice has its own visibility, so any of the three can be hidden independently
        /// while cancel stays.
        /// </summary>
        public Visibility OneNightButtonVisibility { get; set; }
        public string MultiNightButtonText1 { get; set; }
        public string MultiNightButtonText2 { get; set; }
        public Visibility MultiNightButtonVisibility { get; set; }
        public string BuyButtonText1 { get; set; }
        public string BuyButtonText2 { get; set; }
        public Visibility BuyButtonVisibility { get; set; }
        public string CancelButtonText { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        /// <summary>
        /// Raises the event only if a handler is attached; otherwise the press is ignored. The
        /// other three Process methods work the same way.
        /// </summary>
        public void ProcessOnOneNightButtonClicked()
        {
            OnOneNightButtonClicked?.Invoke();
        }

        public void ProcessOnMultiNightButtonClicked()
        {
            OnMultiNightButtonClicked?.Invoke();
        }

        public void ProcessOnBuyButtonClicked()
        {
            OnBuyButtonClicked?.Invoke();
        }

        public void ProcessOnCancelButtonClicked()
        {
            OnCancelButtonClicked?.Invoke();
        }
    }
}
