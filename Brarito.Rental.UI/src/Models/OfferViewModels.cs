/*
 * Holds the state and button relays for offer screens: lead generation offers answered by e-mail,
 * QR code or no, a "got it" confirmation, and a subscription sign-up confirmation. Each Process
 * method raises its matching event, so the subscribed code decides what the choice does. Because
 * each raise uses a null-conditional invoke, a click with no handler attached is dropped rather
 * than throwing. The two lead generation subclasses reuse every base event and text, and one adds
 * a background image. The subscription confirmation is plain settable state, including the action
 * to continue with.
 */
using System;
using System.Windows;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A lead generation offer: the customer answers by e-mail, by QR code or with no.
    /// </summary>
    public class LeadGenerationOfferViewModel
    {
        /// <summary>
        /// Raised only through the Process methods below; as multicast delegates, they run every
        /// subscribed handler in the order it was added.
        /// </summary>
        public event Action OnNoButtonClicked;
        public event Action OnEmailButtonClicked;
        public event Action OnQRCodeButtonClicked;

        /// <summary>
        /// The visibilities are stored values with no change notification, so they must be set
        /// before a view binds to them.
        /// </summary>
        public string EmailText { get; set; }
        public Visibility EmailMessageTextVisibility { get; set; }
        public string NoButtonText { get; set; }
        public Visibility QRCodeStackPanelVisibility { get; set; }

        /// <summary>
        /// Does nothing if no handler is subscribed yet.
        /// </summary>
        public void ProcessOnNoButtonClicked()
        {
            OnNoButtonClicked?.Invoke();
        }

        public void ProcessOnEmailButtonClicked()
        {
            OnEmailButtonClicked?.Invoke();
        }

        public void ProcessOnQRCodeButtonClicked()
        {
            OnQRCodeButtonClicked?.Invoke();
        }
    }

    /// <summary>
    /// Adds no members of its own, so it differs from the base only in its type.
    /// </summary>
    public class BraritoPlusLeadGenerationOfferViewModel : LeadGenerationOfferViewModel
    {
    }

    public class AvodLeadGenerationOfferViewModel : LeadGenerationOfferViewModel
    {
        /// <summary>
        /// Pack URI of the background image.
        /// </summary>
        public string GridBackgroundImageSource { get; set; }
    }

    /// <summary>
    /// Has a single "got it" button, relayed the same way as the offer buttons.
    /// </summary>
    public class LeadGenerationOfferConfirmationViewModel
    {
        public event Action OnGotItButtonClicked;

        /// <summary>
        /// A click with no subscriber attached is silently ignored.
        /// </summary>
        public void ProcessOnGotItButtonClicked()
        {
            OnGotItButtonClicked?.Invoke();
        }
    }

    /// <summary>
    /// The confirmation after a subscription sign-up; the texts differ for new and existing
    /// customers.
    /// </summary>
    public class SubscriptionSignUpConfirmationViewModel
    {
        public ISubscriptionProduct SubscriptionProduct { get; set; }
        public Action ContinueAction { get; set; }
        public bool HasActionExecuted { get; set; }
        public DynamicRoutedCommand GotItButtonCommand { get; set; }
        public string TitleText1 { get; set; }
        public string MessageText1 { get; set; }
        public string MessageText2 { get; set; }
        public string SubMessageText { get; set; }
        public string SubMessageText2 { get; set; }
        public string ContinueButtonText { get; set; }
        public Visibility BraritoPlusNewCustomerTextVisibility { get; set; }
        public Visibility BraritoPlusExistingCustomerTextVisibility { get; set; }
    }
}
