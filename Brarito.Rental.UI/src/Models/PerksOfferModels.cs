using System;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// An entry of the member's offer list (a stored promo code or a points offer), numbered for
    /// the keypad when accessibility is on.
    /// </summary>
    public interface IPerksOfferListItem
    {
        int AdaButtonNumber { get; set; }
    }

    /// <summary>
    /// A points offer (challenge) the member has joined, with its progress.
    /// </summary>
    public class PerksOfferListItemModel : IPerksOfferListItem
    {
        public int AdaButtonNumber { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LegalInformation { get; set; }
        public string OfferStatus { get; set; }
        public string OfferValueText { get; set; }
        public string OfferUnitsText { get; set; }
        public string TimeToComplete { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? CurrentValue { get; set; }
        public int? MaxValue { get; set; }
        public int? RemainderValue { get; set; }
        public DynamicRoutedCommand DetailsButtonCommand { get; set; }
    }

    /// <summary>
    /// The details of one points offer.
    /// </summary>
    public class PerksOfferDetailsViewModel
    {
        public event Action OnCancelButtonClicked;

        public string NameText { get; set; }
        public string DescriptionText { get; set; }
        public string DateRangeText { get; set; }
        public string ProgressText { get; set; }
        public string LegalInformationText { get; set; }
        public string OfferValueText { get; set; }
        public string OfferUnitsText { get; set; }
        public int? CurrentValue { get; set; }
        public int? MaxValue { get; set; }
        public string CancelButtonText { get; set; }
        public Func<ISpeechControl> OnGetSpeechControl { get; set; }

        public void ProcessOnCancelButtonClicked()
        {
            OnCancelButtonClicked?.Invoke();
        }
    }
}
