/*
 * Carousel control with an optional cap on the titles shown.
 */
namespace KioskClientService.API.Services.Campaigns
{
    public interface ICarouselControl : IControl
    {
		int? MaxTitles { get; }
    }
}
