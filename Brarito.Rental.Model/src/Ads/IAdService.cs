/*
 * Gets a screen's ad, either now or as a task, and records its impressions.
 */
using System.Threading.Tasks;

namespace Brarito.Rental.Model.Ads
{
	public interface IAdService
	{
		IAd GetScreenAd(AdLocation adLocation);
		Task<IAd> GetScreenAdAsync(AdLocation adLocation);
		bool RecordAdImpression(IAdImpression adImpression);
	}
}
