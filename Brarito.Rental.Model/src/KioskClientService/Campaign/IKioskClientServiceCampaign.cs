/*
 * Loads the running campaign and serves its in-cart details and start screen. The start-screen
 * controls come split into one carousel and a list of start assets, alongside three switches that
 * match CMSConfiguration.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Campaign
{
    public interface IKioskClientServiceCampaign
    {
        bool EnableInCart { get; }

        bool ShowStartScreen { get; }

        int LoadCampaignTimerDuration { get; }

        void LoadCampaign();

        KioskInCartDetails GetInCart();

        KioskStartScreenDetails GetStartScreen();

        ICarouselControl GetCarouselControl();

        IList<IStartAssetControl> GetStartAssetControls();
    }
}
