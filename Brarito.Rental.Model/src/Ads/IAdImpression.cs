using System;

namespace Brarito.Rental.Model.Ads
{
	/// <summary>
	/// One showing of an ad, timed from Start to End.
	/// </summary>
	public interface IAdImpression
	{
		IAd Ad { get; set; }
		AdLocation AdLocation { get; set; }
		DateTime? StartDisplayTime { get; }
		int DisplayMilliseconds { get; }
		bool HasEnded { get; }
		void Start();
		void End();
	}
}
