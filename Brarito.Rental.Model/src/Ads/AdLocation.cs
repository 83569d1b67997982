namespace Brarito.Rental.Model.Ads
{
	/// <summary>
	/// The screen an ad is shown on, by the number of the kiosk client service's ad location (013's AdLocation),
	/// which is how its ads are asked for.
	/// </summary>
	public enum AdLocation
	{
		Start = 1,
		ZipCode = 4,
		TitleDetail = 2,
		PleaseWaitView = 9,
		WaitPage = 0,
		VendView = 8,
		ReturnView = 6,
		QueueTALRONOR = 3,
		EmailReceiptImage = 7
	}
}
