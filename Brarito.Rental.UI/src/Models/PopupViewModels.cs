using System;
using System.Collections.ObjectModel;
using System.Windows;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// A popup of a title and its bullet points, with one button.
    /// </summary>
    public class BulletListPopupViewModel
    {
        public string Title { get; set; }
        public ObservableCollection<string> BulletPoints { get; set; }
        public DynamicRoutedCommand CancelButtonCommand { get; set; }
        public string CancelButtonText { get; set; }
    }

    /// <summary>
    /// The please-wait view: its title and message, and the ad shown while the customer waits.
    /// </summary>
    public class PleaseWaitViewModel
    {
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public object AdImageSource { get; set; }
        public Visibility AdImageVisibility { get; set; }
        public IAdImpression AdImpression { get; set; }
    }

    /// <summary>
    /// The return view: how to return a disc, the zero-touch banner, and its ad.
    /// </summary>
    public class ReturnViewModel
    {
        public string MessageText { get; set; }
        public string Bullet1Text { get; set; }
        public string Bullet2Text { get; set; }
        public Visibility TouchlessBannerVisibility { get; set; }
        public string TouchlessBannerHeaderText { get; set; }
        public string TouchlessBannerMessageText { get; set; }
        public object AdImageSource { get; set; }
        public Visibility AdImageVisibility { get; set; }
        public IAd Ad { get; set; }
        public IAdImpression AdImpression { get; set; }
    }

    /// <summary>
    /// The promotion offered on a return visit; its buttons raise the events.
    /// </summary>
    public class ReturnVisitPromoOfferViewModel
    {
        public string TitleText { get; set; }
        public string AmountText { get; set; }
        public string MessageText { get; set; }
        public string EligibleText { get; set; }
        public string PromoCodeText { get; set; }
        public string ExpirationText { get; set; }
        public string LegalText { get; set; }
        public string CloseButtonText { get; set; }
        public string UseNowButtonText { get; set; }
        public event Action OnCloseButtonClicked;
        public event Action OnUseNowButtonClicked;

        public void CloseButtonClicked() => OnCloseButtonClicked?.Invoke();
        public void UseNowButtonClicked() => OnUseNowButtonClicked?.Invoke();
    }

    public class SignInThanksViewModel
    {
        public string ThanksText { get; set; }
        public string MessageText { get; set; }
    }

    /// <summary>
    /// What the subscription gives, with a close button that raises the event.
    /// </summary>
    public class BraritoPlusInfoPopupViewModel
    {
        public string Header { get; set; }
        public string DescriptionLine1 { get; set; }
        public string DescriptionLine2 { get; set; }
        public string DescriptionLine3 { get; set; }
        public string Note { get; set; }
        public string CloseButtonText { get; set; }
        public event Action OnCloseButtonClicked;

        public void CloseButtonClicked() => OnCloseButtonClicked?.Invoke();
    }
}
