namespace Brarito.Rental.Model.Ads
{
	/// <summary>
	/// The screen an ad is shown on.
	/// </summary>
	public enum AdLocation
	{
		Start,
		ZipCode,
		TitleDetail,
		PleaseWaitView,
		WaitPage,
		VendView,
		ReturnView,
		QueueTALRONOR,
		EmailReceiptImage
	}
}
