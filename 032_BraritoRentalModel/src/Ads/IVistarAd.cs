namespace Brarito.Rental.Model.Ads
{
	public interface IVistarAd
	{
		string AdvertisementId { get; set; }
		string ImageName { get; set; }
	}
}
