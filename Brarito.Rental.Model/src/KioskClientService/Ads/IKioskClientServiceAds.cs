/*
 * Calls the kiosk client service for ads. GetAd and SendProofOfPlay each come in a blocking form
 * and a Task form, while ExpireAd has only a Task form. IGetAdResponse gives a Success flag with
 * the ad's id, size, MIME type and asset path.
 */
using System.Threading.Tasks;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.Model.KioskClientService.Ads
{
    public interface IKioskClientServiceAds
    {
        IGetAdResponse GetAd(AdLocation adLocation);

        Task<IGetAdResponse> GetAdAsync(AdLocation adLocation);

        Task<bool> ExpireAd(string advertisementId);

        bool SendProofOfPlay(IAdImpression adImpression);

        Task<bool> SendProofOfPlayAsync(IAdImpression adImpression);
    }

    public interface IGetAdResponse
    {
        bool Success { get; }

        string AdvertisementId { get; }

        int Width { get; }

        int Height { get; }

        string MimeType { get; }

        string AssetPath { get; }
    }
}
