/*
 * An ad that also carries an advertisement id and an image name.
 */
namespace Brarito.Rental.Model.Ads
{
	public interface IVistarAd : IAd
	{
		string AdvertisementId { get; set; }
		string ImageName { get; set; }
	}
}
