/*
 * Mirrors IAdService's members without extending it and adds asynchronous impression recording.
 */
using System.Threading.Tasks;

namespace Brarito.Rental.Model.Ads
{
	public interface IVistarAdService
	{
		IAd GetScreenAd(AdLocation adLocation);
		Task<IAd> GetScreenAdAsync(AdLocation adLocation);
		bool RecordAdImpression(IAdImpression adImpression);
		Task<bool> RecordAdImpressionAsync(IAdImpression adImpression);
	}
}
