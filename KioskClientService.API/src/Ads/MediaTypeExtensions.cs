/*
 * File extensions, without a leading dot, for the two image media types.
 */
namespace KioskClientService.API.Ads
{
    public static class MediaTypeExtensions
    {
        public const string Jpeg = "jpg";

        public const string Png = "png";
    }
}
