/*
 * Holds the texts, visibilities and browse grid model of a popup of recommended titles, and relays
 * its cancel, pickup and how-points-work buttons to subscribers. Each Process method raises its
 * event only when a handler is attached, so a click with no handler attached is dropped. The
 * speech control is obtained through a delegate when it is needed.
 */
using System;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// The recommended (or related) titles popup: a browse grid of titles, the member's perks
    /// message, and the pickup, how-points-work and close buttons.
    /// </summary>
    public class RecommendedTitlesPopupViewModel
    {
        public event Action OnCancelButtonClicked;
        public event Action OnPickupButtonClicked;
        public event Action OnHowPointsWorkButtonClicked;

        public string HeaderText { get; set; }
        public BrowseControlModel BrowseProductControlModel { get; set; }
        public string PerksHeadingText { get; set; }
        public string PerksMessageText { get; set; }
        public Visibility PerksInfoBorderVisibility { get; set; }
        /// <summary>
        /// The corner radius is a plain stored value; the code that fills the model sets it, as it
        /// does the visibility of the perks border.
        /// </summary>
        public CornerRadius RecommendationsBorderCornerRadius { get; set; }
        public string HowPointsWorkButtonText { get; set; }
        public Visibility HowPointsWorkButtonVisibility { get; set; }
        public string PickupButtonText { get; set; }
        public Visibility PickupButtonVisibility { get; set; }
        public string CancelButtonText { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        /// <summary>
        /// Invokes with ?. so that an unsubscribed event is skipped rather than throwing.
        /// </summary>
        public void ProcessOnCancelButtonClicked()
        {
            OnCancelButtonClicked?.Invoke();
        }

        public void ProcessOnPickupButtonClicked()
        {
            OnPickupButtonClicked?.Invoke();
        }

        public void ProcessOnHowPointsWorkButtonClicked()
        {
            OnHowPointsWorkButtonClicked?.Invoke();
        }
    }
}
