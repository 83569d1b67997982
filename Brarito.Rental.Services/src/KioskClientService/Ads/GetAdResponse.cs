/*
 * Carries what a get-ad call returns on top of BaseResponse: the advertisement id, width and
 * height, MIME type and asset path.
 */
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Ads;

namespace Brarito.Rental.Services.KioskClientService.Ads
{
    public class GetAdResponse : BaseResponse, IGetAdResponse
    {
        public string AdvertisementId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string MimeType { get; set; }
        public string AssetPath { get; set; }
    }
}
